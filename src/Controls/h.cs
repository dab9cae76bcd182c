namespace Controls
{
    // A seeded generator (Marsaglia's multiply-with-carry on two 32-bit seeds): the same seeds give the same
    // numbers on every run, so StringExtensions.Shuffle and Collapse always give the same result for one text.
    class h
    {
        private uint seedZ;
        private uint seedW;

        public h(uint z, uint w) {
            seedZ = z;
            seedW = w;
        }

        // a number from min (inclusive) to max (exclusive)
        public int pc(int min, int max) {
            // Each seed keeps its low 16 bits times a multiplier, plus its high 16 bits as the
            // carry.
            seedZ = 36969 * (seedZ & 65535) + (seedZ >> 16);
            seedW = 18000 * (seedW & 65535) + (seedW >> 16);
            uint next = (seedZ << 16) + seedW;
            // max must exceed min, because equal bounds make a modulo by zero and throw.
            return min + (int)(next % (uint)(max - min));
        }
    }
}
