using System;


namespace qualelia.Utility
{
    public static class ArrayHelper
    {
        const int BLOCK_SIZE = 256;

        /// <summary>
        /// Fast method to fill arrays with the same value.
        /// When Array is small simple loop is used else there are three steps
        /// first fill a block with BLOCK_SIZE elements with simple loop
        /// then copy this block over the rest in real big array-copy operations
        /// last fill the space of a non-integer factor of BLOCK_SIZE
        /// array may be 0 length
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="array"></param>
        public static void Fill<T>(this T[] array, T value)
        {
            // Arrays below 512 are filled directly; from 512 on there are at least two whole
            // blocks to copy.
            if (array.Length < 512)
            {
                for (int i = 0; i < array.Length; i++)
                    array[i] = value;
            }
            else
            {
                // Example for length 1000: three blocks of 256 filled, the remaining 232 set one
                // by one.
                var multipleCount = array.Length / BLOCK_SIZE;
                //first 256
                for (int i = 0; i < BLOCK_SIZE; i++)
                    array[i] = value;

                //add 256 over and over
                for (int i = 1; i < multipleCount; i++)
                    Array.Copy(array, 0, array, i * BLOCK_SIZE, BLOCK_SIZE);

                //fill left overs
                for (int i = multipleCount * BLOCK_SIZE; i < array.Length; i++)
                    array[i] = value;
            }
        }


        /// <summary>
        /// Two null arrays, or the same array, count as equal; items compare with Equals, nulls
        /// only match nulls.
        /// </summary>
        public static bool IsEqual<T>(T[] one, T[] two)
        {
            if (one == two)
                return true;

            if (one == null || two == null)
                return false;

            var length = one.Length;
            if (length != two.Length)
                return false;

            for (int i = 0; i < length; i++)
            {
                var item1 = one[i];
                var item2 = two[i];
                if (!ReferenceEquals(item1, item2))
                {
                    if (!ReferenceEquals(item1, null) && !ReferenceEquals(item2, null))
                    {
                        if (!item1.Equals(item2))
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
