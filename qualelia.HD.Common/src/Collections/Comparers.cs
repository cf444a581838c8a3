/*
 * Helpers that return an IComparer<T>, either by wrapping a Comparison delegate in a private
 * adapter or by taking Comparer<T>.Default for comparable types.
 */
using System;
using System.Collections.Generic;

namespace qualelia.HD.Common.Collections
{
    internal static class Comparers
    {
        public static IComparer<T> ComparerFromComparison<T>(Comparison<T> comparison)
        {
            if (comparison == null)
                throw new ArgumentNullException(nameof(comparison));

            return new ComparisonComparer<T>(comparison);
        }
        
        /// <summary>
        /// Checks comparability up front, so a type without IComparable&lt;T&gt; or IComparable
        /// fails here with InvalidOperationException rather than at its first comparison.
        /// </summary>
        public static IComparer<T> DefaultComparer<T>()
        {
            if (typeof(IComparable<T>).IsAssignableFrom(typeof(T))
                || typeof(IComparable).IsAssignableFrom(typeof(T)))
            {
                return Comparer<T>.Default;
            }

            throw new InvalidOperationException($"Type \"{typeof(T).FullName}\" does not implement IComparable<{typeof(T).FullName}> or IComparable.");
        }
        
        private class ComparisonComparer<T> : IComparer<T>
        {
            private readonly Comparison<T> comparison;

            public ComparisonComparer(Comparison<T> comparison)
            {       
                this.comparison = comparison;
            }

            public int Compare(T x, T y)
            {
                return comparison(x, y);
            }

            /// <summary>
            /// Two adapters are equal when their delegates are equal, and GetHashCode also follows
            /// the delegate, which keeps the two consistent.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is ComparisonComparer<T> comparer && comparison.Equals(comparer.comparison);
            }

            public override int GetHashCode()
            {
                return comparison.GetHashCode();
            }
        }
    }
}
