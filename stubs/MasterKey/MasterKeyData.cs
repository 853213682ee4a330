// STAND-IN: the real distribution-agent master key is not part of these sources and is not
// recovered here. This placeholder has the shape the code reads (6 x 64 bits = 48 bytes: 32-byte
// AES key, then 16-byte IV) so that the encryption path runs; it protects nothing.
namespace Crypto
{
    public static class MasterKeyData
    {
        public static readonly ulong[,] Masterkey = new ulong[2, 3]
        {
            { 0x0101010101010101UL, 0x0202020202020202UL, 0x0303030303030303UL },
            { 0x0404040404040404UL, 0x0505050505050505UL, 0x0606060606060606UL }
        };
    }
}
