/*
 * Compass directions clockwise from North at zero; Length equals four, the direction count.
 */
namespace IxsaTia {
    public enum FourDirection {
        North = 0,
        East,
        South,
        West,

        Length
    } //FourDirection
}
