namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// CRC-32 (IEEE 802.3) over data added in pieces; Crc32Value is the checksum of all data added so far.
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        private uint _crc = 0xFFFFFFFF;

        public void AddData(byte[] data)
        {
            foreach (byte b in data)
            {
                _crc = Table[(_crc ^ b) & 0xFF] ^ (_crc >> 8);
            }
        }

        public uint Crc32Value
        {
            get { return _crc ^ 0xFFFFFFFF; }
        }

        private static uint[] CreateTable()
        {
            var result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 1) != 0 ? 0xEDB88320 ^ (value >> 1) : value >> 1;
                }
                result[i] = value;
            }
            return result;
        }
    }
}
