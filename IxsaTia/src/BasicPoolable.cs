/*
 * Contract for pooled objects that can produce a duplicate of themselves and be cleared.
 */
namespace IxsaTia {
    public interface BasicPoolable {
        BasicPoolable DuplicateSelf();
        void Clear();
    } //BasicPoolable
}
