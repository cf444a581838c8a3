/*
 * Wraps an OperatorType and states which operators apply to float fields and which to text fields.
 * The float operators come from one fixed shared set. The text list depends on whether the reader
 * reports the ComputedValue feature. DisplayAsText picks out the string-matching operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.BinaryOperator", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class BinaryOperator : IEquatable<BinaryOperator>
    {
        [DataMember]
        public OperatorType Type;

        private static readonly HashSet<OperatorType> floatTypes = new HashSet<OperatorType>
        {
                    OperatorType.Equals,
                    OperatorType.NotEquals,
                    OperatorType.Greater,
                    OperatorType.GreaterOrEqual,
                    OperatorType.Less,
                    OperatorType.LessOrEqual
        };

        private static readonly HashSet<OperatorType> textTypes = new HashSet<OperatorType>
        {
                    OperatorType.Equals,
                    OperatorType.NotEquals,
                    OperatorType.Contains,
                    OperatorType.NotContains,
                    OperatorType.BeginsWith,
                    OperatorType.NotBeginsWith,
                    OperatorType.EndsWith,
                    OperatorType.NotEndsWith
        };
        /// <summary>
        /// Returns the same static set on every call, whatever features are passed, so all callers
        /// share that instance.
        /// </summary>
        public static ICollection<OperatorType> GetSupportedFloatTypes(List<ReaderFeature> supportedFeatures)
        {
            return floatTypes;
        }

        public static ICollection<OperatorType> GetSupportedTextTypes(List<ReaderFeature> supportedFeatures)
        {
            List<OperatorType> res = new List<OperatorType> {
                OperatorType.Equals,
                OperatorType.NotEquals,
                OperatorType.Contains,
                OperatorType.BeginsWith,
                OperatorType.EndsWith
            };
            // Order matters: inserting at 4 before inserting at 3 keeps index 4 just after
            // BeginsWith. The result is Equals, NotEquals, Contains, NotContains, BeginsWith,
            // NotBeginsWith, EndsWith, NotEndsWith; without the feature, only the first five base
            // entries are returned.
            if (supportedFeatures.Contains(ReaderFeature.ComputedValue))
            {
                res.Insert(4, OperatorType.NotBeginsWith);
                res.Add(OperatorType.NotEndsWith);
                res.Insert(3, OperatorType.NotContains);
            }
            return res;
        }

        public static bool DisplayAsText(OperatorType type)
        {
            // True for the six substring, prefix and suffix operators, false for the equality and
            // ordering comparisons.
            return type == OperatorType.Contains || type == OperatorType.BeginsWith || type == OperatorType.EndsWith
                || type == OperatorType.NotContains || type == OperatorType.NotBeginsWith || type == OperatorType.NotEndsWith;
        }

        public BinaryOperator()
        {
            Type = OperatorType.Equals;
        }

        public BinaryOperator(OperatorType type)
        {
            Type = type;
        }

        public bool Equals(BinaryOperator other)
        {
            if (other == null)
                return false;
            // Two operators are equal exactly when their types match.
            return Type == other.Type;
        }
    }
}
