using System;
using System.Runtime.Serialization;

namespace b
{
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		/// <summary>
		/// Required so the [Serializable] exception can be rebuilt when it is deserialized, for
		/// example across app domains.
		/// </summary>
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
