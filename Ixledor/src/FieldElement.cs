/// <summary>
/// Base for field elements whose arithmetic is left to subclasses. Equality, hashing and text all
/// go through GetValue, so elements of different subclasses with equal values are equal and share a
/// hash code. ToString passes the value to cdu with argument 2. Equals returns false for null or
/// for objects that are not FieldElement.
/// </summary>
internal abstract class FieldElement {
    public abstract int BitLength();
    public abstract FieldElement Add(FieldElement other);
    public abstract FieldElement Multiply(FieldElement other);
    public abstract FieldElement Negate();
    public abstract FieldElement Subtract(FieldElement other);
    public abstract FieldElement Square();
    public abstract FieldElement Sqrt();
    public abstract FieldElement Invert();
    public abstract FieldElement Divide(FieldElement other);
    public abstract BigNumber GetValue();

    protected FieldElement() {
    }

    protected bool IsSameValue(FieldElement other) {
        return GetValue().Equals(other.GetValue());
    }

    public override bool Equals(object obj) {
        if (obj == this) {
            return true;
        }
        FieldElement other = obj as FieldElement;
        if (other == null) {
            return false;
        }
        return IsSameValue(other);
    }

    public override int GetHashCode() {
        return GetValue().GetHashCode();
    }

    public override string ToString() {
        return GetValue().cdu(2);
    }
}
