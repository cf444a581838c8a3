/*
 * Abstract payload held in a profile's Tag, which ProfileBase.Clone copies when asked to clone the
 * tag.
 */
using System;

namespace cytaRio.Shared
{
	public abstract class ProfileBaseTag : ICloneable
	{
		protected ProfileBaseTag()
		{
		}

		/// <summary>
		/// Return a ProfileBaseTag, since any other result leaves the cloned profile's Tag null.
		/// </summary>
		public abstract object Clone();
	}
}
