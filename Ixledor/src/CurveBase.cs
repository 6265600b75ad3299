internal abstract partial class CurveBase {
    /// <summary>
    /// Compared in Equals and combined in GetHashCode, so two curves with equal coefficients count
    /// as the same curve.
    /// </summary>
    internal FieldElement CoefficientA;
    internal FieldElement CoefficientB;

    public abstract CurvePoint CreatePoint(BigNumber x, BigNumber y, bool withCompression);
    public abstract CurvePoint DecodePoint(byte[] encoded);
    public abstract FieldElement CreateFieldElement(BigNumber value);

    protected CurveBase() {
    }

    public FieldElement GetCoefficientA() {
        return CoefficientA;
    }

    public FieldElement GetCoefficientB() {
        return CoefficientB;
    }

    protected bool HasSameCoefficients(CurveBase other) {
        return CoefficientA.Equals(other.CoefficientA) && CoefficientB.Equals(other.CoefficientB);
    }

    /// <summary>
    /// Any CurveBase subclass can equal another; only the two coefficients are compared, through
    /// FieldElement.Equals, which compares the values from GetValue.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == this) {
            return true;
        }
        CurveBase other = obj as CurveBase;
        if (other == null) {
            return false;
        }
        return HasSameCoefficients(other);
    }

    /// <summary>
    /// XOR of both coefficient hashes, which matches Equals.
    /// </summary>
    public override int GetHashCode() {
        return CoefficientA.GetHashCode() ^ CoefficientB.GetHashCode();
    }
}
