/*
 * Maps profile type that adds nothing to the base profile beyond its type tag and factory.
 */
namespace cytaRio.Shared
{
    public class MapsProfile : ProfileBase
    {
        public MapsProfile() : base(ProfileBaseType.Maps)
        {
        }

        protected override ProfileBase CreateNewProfile()
        {
            return new MapsProfile();
        }
    }
}
