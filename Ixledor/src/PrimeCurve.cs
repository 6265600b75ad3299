/*
 * Turns a byte encoding into a curve point, choosing the format from the first byte and checking
 * the total length against the field size in bytes.
 */
using System;

internal abstract class PrimeCurve : CurveBase {

    protected internal abstract CurvePoint DecodeCompressedPoint(int yTilde, BigNumber x);

    protected internal PrimeCurve() {
    }

    public override CurvePoint DecodePoint(byte[] encoded) {
        // Rounds up: a field size of 255 gives (255 + 7) / 8 = 32 bytes per coordinate, so
        // compressed input needs 33 bytes and uncompressed input 65.
        int expectedLength = (GetFieldSize() + 7) / 8;

        switch (encoded[0]) {
            case 0x00:
                if (encoded.Length != 1) {
                    throw new ArgumentException("Wrong length for an infinity point", "encoded");
                }
                // An empty array throws IndexOutOfRangeException here.
                return GetInfinity();

            case 0x02:
            case 0x03:
                if (encoded.Length != expectedLength + 1) {
                    throw new ArgumentException("Wrong length for a compressed point", "encoded");
                }
                // Prefix 0x02 gives 0 and 0x03 gives 1; this bit is passed with x to
                // DecodeCompressedPoint.
                int yTilde = encoded[0] & 1;
                BigNumber compressedX = new BigNumber(1, encoded, 1, encoded.Length - 1);
                return DecodeCompressedPoint(yTilde, compressedX);

            case 0x04:
            case 0x06:
            case 0x07:
                if (encoded.Length != 2 * expectedLength + 1) {
                    throw new ArgumentException("Wrong length for an uncompressed point", "encoded");
                }
                BigNumber x = new BigNumber(1, encoded, 1, expectedLength);
                BigNumber y = new BigNumber(1, encoded, 1 + expectedLength, expectedLength);
                return CreatePoint(x, y, false);

            default:
                throw new FormatException("Unknown point encoding " + encoded[0]);
        }
    }
}
