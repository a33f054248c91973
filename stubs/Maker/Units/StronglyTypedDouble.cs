// Stand-in for the maker's unit library (named double values): not the real product.
using System;

namespace Fei.Types
{
    /// <summary>A double carrying its meaning in its type (e.g. microns per pixel); equal by type and value.</summary>
    public abstract class StronglyTypedDouble<T> : IEquatable<T>
        where T : StronglyTypedDouble<T>, new()
    {
        public double Value { get; set; }

        public static T Create(double value) => new T { Value = value };

        public bool Equals(T other) => !(other is null) && Value.Equals(other.Value);

        public override bool Equals(object obj) => Equals(obj as T);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
