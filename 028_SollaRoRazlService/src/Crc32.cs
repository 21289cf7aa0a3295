namespace SollaRo.Razl.Service
{
    /// <summary>
    /// Running CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) over all data added so far.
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
            get { return ~_crc; }
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }
    }
}
