internal sealed partial class ByteGenerator
{
    public ByteGenerator()
    {
    }

    public byte[] GenerateBytes(int numBytes, bool fast)
    {
        // A fresh state per call, so the counter and stop flag are never shared between calls.
        return new GeneratorState().aja(numBytes, fast);
    }

    private sealed partial class GeneratorState
    {
        private volatile int counter;

        private volatile bool stop;
    }
}
