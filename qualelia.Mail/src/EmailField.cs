/*
 * Pairs a text field with an integer position and orders instances by ascending position.
 */
using System;

namespace qualelia.Mail
{
    public class EmailField : IComparable<EmailField>
    {
        public int Position;
        public string Field;

        public EmailField(int position, string field)
        {
            Position = position;
            Field = field;
        }

        public int CompareTo(EmailField other)
        {
            // Returning -1 here places a null after any instance when sorting.
            if (other == null)
            {
                return -1;
            }
            return Position.CompareTo(other.Position);
        }
    }
}
