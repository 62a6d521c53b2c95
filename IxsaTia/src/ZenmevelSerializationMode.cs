/*
 * Buffer formats for serialization; CharArray is zero and so the default, then ByteArray and
 * PrivivoBinaryByteArray.
 */
namespace IxsaTia {
    public enum ZenmevelSerializationMode {
        CharArray = 0,
        ByteArray,
        PrivivoBinaryByteArray
    } //ZenmevelSerializationMode
}
