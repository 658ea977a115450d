/*
 * Splits each byte into XOR shares and joins them again. Each byte is first XORed with the shared
 * _seed. Then, bit by bit, the first shares get random bits and the last share gets whichever bit
 * makes the XOR of all shares equal the masked bit. Encrypt lays the shares out block by block and
 * Decrypt XORs the blocks back together, so both sides must use the same _seed and share count.
 */
using System.Text;
using Android.Graphics;

using System.Security.Cryptography;

namespace In.Co.Lanleria.PelneTra
{
    public static class VCBinary
    {
        public static byte _seed;
        static RNGCryptoServiceProvider ran;
        static VCBinary()
        {
            ran = new RNGCryptoServiceProvider();
        }
        private static byte[] CreateShares(byte dat, int noOfShares)
        {
            byte[] shares = new byte[noOfShares];
            bool oPlaneBitSet = true;
            byte[] random = new byte[noOfShares];
            // Example with three shares: masked bit 1 and random bits 1 and 0 give counter 1,
            // which is odd, so the last share keeps 0 and 1^0^0 is 1.
            dat ^= _seed;
            for (int i = 0; i < 8; i++)
            {
                if ((dat & (1 << i)) == 0) oPlaneBitSet = false;
                else oPlaneBitSet = true;
                int j, counter = 0;
                for (j = 0; j < noOfShares - 1; j++)
                {
                    ran.GetBytes(random);
                    if (random[j] % 2 == 0)
                        shares[j] = (byte)(shares[j] & (~(1 << i)));
                    else
                    {
                        shares[j] = (byte)(shares[j] | (1 << i));
                        counter++;
                    }
                }
                if (counter % 2 == 0)
                {
                    if (oPlaneBitSet) shares[j] = (byte)(shares[j] | (1 << i));
                }
                else
                    if (!oPlaneBitSet) shares[j] = (byte)(shares[j] | (1 << i));
            }
            return shares;
        }

        public static byte[] Encrypt(byte[] data, int noOfShares)
        {
            // Share j fills the block starting at data.Length * j, which is where Decrypt reads
            // byte i of share j, at j * dat.Length + i.
            byte[] shares = new byte[noOfShares * data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                byte[] byteShares = CreateShares(data[i], noOfShares);
                for (int j = 0; j < noOfShares; j++)
                    shares[data.Length * j + i] = byteShares[j];
            }
            return shares;
        }

        public static byte[] Decrypt(byte[] shares, int noOfShares)
        {
            byte[] dat = new byte[shares.Length / noOfShares];
            for (int i = 0; i < dat.Length; i++)
            {
                dat[i] = 0;
                for (int j = 0; j < noOfShares; j++)
                    dat[i] ^= shares[j * dat.Length + i];
                dat[i] = (byte)(dat[i] ^ _seed);
            }
            return dat;
        }
    }
}
