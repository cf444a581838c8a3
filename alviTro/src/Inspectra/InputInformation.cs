/*
 * Describes the input and speed sources of a spectrum calculator, with a field-by-field equality
 * check and copy.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class InputInformation
    {
        public int InputTimebase;
        public string InputId;
        public string OrderId;
        public string SpeedExpressionId;
        public bool SpeedExpressionIdIsRPM;

        /// <summary>
        /// Equality without the comparison with the parent class
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool EqualsNotOverride(InputInformation other)
        {
            // All five fields take part; the string ids compare by value, so equal text from
            // different instances counts as equal.
            return this.InputId == other.InputId && this.InputTimebase == other.InputTimebase && this.OrderId == other.OrderId &&
                   this.SpeedExpressionId == other.SpeedExpressionId && this.SpeedExpressionIdIsRPM == other.SpeedExpressionIdIsRPM;
        }
        /// <summary>
        /// Depth Copy
        /// </summary>
        /// <returns></returns>
        public InputInformation Clone()
        {
            // Strings are immutable, so copying the references gives an independent copy; a new
            // field must be added here and in EqualsNotOverride.
            return new InputInformation()
            {
                InputId = this.InputId,
                InputTimebase = this.InputTimebase,
                OrderId = this.OrderId,
                SpeedExpressionId = this.SpeedExpressionId,
                SpeedExpressionIdIsRPM = this.SpeedExpressionIdIsRPM
            };
        }
    }
}
