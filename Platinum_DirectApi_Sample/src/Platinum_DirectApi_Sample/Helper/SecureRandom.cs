/*
 * Produces random integers and doubles from the system cryptographic generator. It draws 1024
 * bytes at a time into a buffer and uses four bytes for each number. Dispose releases the
 * generator.
 */
using System;
using System.Security.Cryptography;

namespace Platinum_DirectApi_Sample.Helper
{
    public class SecureRandom : IDisposable
    {
        private const int BUFFERSIZE = 1024;
        private byte[] randomBuffer;
        private int bufferOffset;
        private RNGCryptoServiceProvider rngCryptoServiceProvider;

        public SecureRandom()
        {
            randomBuffer = new byte[BUFFERSIZE];
            rngCryptoServiceProvider = new RNGCryptoServiceProvider();
            // Starting the offset at the end forces the first Next to fill the buffer.
            bufferOffset = randomBuffer.Length;
        }

        public int Next()
        {
            // Since 1024 is a multiple of 4 and the offset moves by exactly 4, a read never runs
            // past the end of the buffer.
            if (bufferOffset >= randomBuffer.Length)
                FillBuff();
            // Clearing the sign bit gives 0 to Int32.MaxValue inclusive.
            int val = BitConverter.ToInt32(randomBuffer, bufferOffset) & 0x7fffffff;
            bufferOffset += 4;
            return val;
        }

        public int Next(int maxValue)
        {
            // For a positive maxValue the remainder lies in 0 to maxValue - 1; a maxValue of zero
            // throws DivideByZeroException.
            return Next() % maxValue;
        }

        public int Next(int minValue, int maxValue)
        {
            if (maxValue < minValue)
            {
                throw new ArgumentOutOfRangeException("maxValue");
            }
            int range = maxValue - minValue;
            // Example: (5, 10) gives a range of 5 and results 5 to 9; equal bounds make the range
            // zero, so Next(0) throws.
            return minValue + Next(range);
        }

        public double NextDouble()
        {
            int i = Next();
            // Since Next can return Int32.MaxValue, the result spans 0.0 to 1.0 inclusive.
            return i / (double)Int32.MaxValue;
        }

        private void FillBuff()
        {
            rngCryptoServiceProvider.GetBytes(randomBuffer);
            bufferOffset = 0;
        }

        private void FillBytes(byte[] buff)
        {
            rngCryptoServiceProvider.GetBytes(buff);
        }

        public void Dispose()
        {
            rngCryptoServiceProvider.Dispose();
        }
    }


}
