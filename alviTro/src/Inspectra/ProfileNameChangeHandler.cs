/*
 * Declares a callback that gets a profile and its previous name.
 */
using cytaRio.Shared;

namespace cytaRio.Shared.Inspectra;

public delegate void ProfileNameChangeHandler(ProfileBase profile, string oldName);
