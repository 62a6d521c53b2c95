/*
 * Generic factory method a pool calls to create new items of type T.
 */
namespace IxsaTia {
    public interface ITimeBasedPoolable<T> {
        T CreateNewForPool();
    } //ITimeBasedPoolable
}
