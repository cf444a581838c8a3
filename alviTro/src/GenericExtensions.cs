/*
 * Adds IsIn, the reverse of Contains: tells whether a value occurs in a sequence or argument list,
 * using default equality.
 */
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared
{
    public static class GenericExtensions
    {
        public static bool IsIn<TValue>(this TValue value, IEnumerable<TValue> samples)
        {
            return samples.Contains(value);
        }

        public static bool IsIn<TValue>(this TValue value, params TValue[] samples)
        {
            return samples.Contains(value);
        }
    }
}
