/*
 * Exposes a set of embedded system-tray icons as static methods. Each method returns a
 * System.Drawing.Image by passing a fixed resource name, a pixel size and a scaling mode to
 * AssemblyStreamHelper.GetSystemTrayImage. Most icons come as a family of three overloads that
 * share one snake_case name string. The first takes an int size that defaults to 16, the second
 * takes an int size plus an explicit MiraToScalingModes, and the third takes a
 * MiraToStandardResolutions value cast to int. The methods keep no state and need no call order. A
 * Border1px method loads its base name with "_border_1px" appended.
 */
namespace qualelia
{
    namespace Icons
    {
        namespace SystemTray
        {
            public static partial class Images
            {
                /// <summary>
                /// Of the methods for "qualelia_data_explorer_green", this one carries the
                /// IconFileNameIdentifier attribute. The attribute argument repeats the literal
                /// passed to GetSystemTrayImage below, and the two strings must stay identical or
                /// the attribute will name a different resource than the method loads.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_data_explorer_green")]
                public static System.Drawing.Image QualeliaDataExplorerGreen(MiraToStandardResolutions standardResolution)
                {
                    // The enum value is cast straight to an int and used as the requested pixel
                    // size, so each MiraToStandardResolutions member's underlying number is the
                    // edge length asked for. This overload always uses NearestAvailableSize, so
                    // callers who go through a standard resolution cannot choose another scaling
                    // mode.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_green", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Calling QualeliaDataExplorerGreenBorder1px() with no argument requests 16
                /// pixels. A single int argument, as in QualeliaDataExplorerGreenBorder1px(32),
                /// binds to this overload rather than the two-parameter one, because C# prefers the
                /// candidate that needs no default filled in. Both end in the same call with
                /// NearestAvailableSize, so the image does not depend on which one is chosen.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerGreenBorder1px(int size = 16)
                {
                    // Forwards the fixed name and the caller's size unchanged. No range check
                    // happens here, so a zero or negative size reaches GetSystemTrayImage as it
                    // is.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_green_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// This is the overload to call when the scaling mode must differ from
                /// NearestAvailableSize. For example, QualeliaDataExplorerGreenBorder1px(48, mode)
                /// passes 48 and mode straight through.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerGreenBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    // Uses the same name string as its two siblings, so changing it here alone
                    // would split one icon family across two resource names.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_green_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Only this overload of the three for "qualelia_data_explorer_green_border_1px" is
                /// tagged with its resource name.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_data_explorer_green_border_1px")]
                public static System.Drawing.Image QualeliaDataExplorerGreenBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // Because the enum is only cast, a caller can pass an out-of-range value such
                    // as (MiraToStandardResolutions)999, and it arrives here as the raw int 999.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_green_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// QualeliaDataExplorerGrey(0) binds here rather than to the enum overload. The
                /// literal 0 converts implicitly to any enum type, but an exact int match is the
                /// better conversion, so 0 is sent as a size of zero.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerGrey(int size = 16)
                {
                    // Differs from the green variants only in the resource name
                    // "qualelia_data_explorer_grey". The default of 16 is the only size this
                    // family supplies by itself.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_grey", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Supplying a second argument makes this the only applicable int overload, since
                /// the one-parameter version cannot accept a mode.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerGrey(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    // Size and mode pass through untouched, so any handling of sizes with no exact
                    // image is left to GetSystemTrayImage.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_grey", size, scalingMode);
                }

                /// <summary>
                /// The int overloads for "qualelia_data_explorer_grey" have no attribute, so of the
                /// three grey methods only this one is tagged with its resource name.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_data_explorer_grey")]
                public static System.Drawing.Image QualeliaDataExplorerGrey(MiraToStandardResolutions standardResolution)
                {
                    // Unlike the int overloads, this one cannot be called without an argument,
                    // because its parameter has no default value.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_grey", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// This family loads "qualelia_data_explorer_grey_border_1px". Renaming that
                /// resource means editing the literal in all three overloads and in the attribute.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerGreyBorder1px(int size = 16)
                {
                    // With no argument, this resolves to
                    // GetSystemTrayImage("qualelia_data_explorer_grey_border_1px", 16,
                    // NearestAvailableSize).
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_grey_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Pass an explicit mode here. A call with only a size never reaches this overload,
                /// because the one-parameter method is preferred.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerGreyBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_grey_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute string is the full name including "_border_1px", not the base grey
                /// name.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_data_explorer_grey_border_1px")]
                public static System.Drawing.Image QualeliaDataExplorerGreyBorder1px(MiraToStandardResolutions standardResolution)
                {
                    // The mode is fixed to NearestAvailableSize, so a caller who needs a different
                    // mode at a standard size must cast the enum to int and use the two-parameter
                    // overload.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_grey_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// For example, QualeliaDataExplorerInverted() becomes
                /// GetSystemTrayImage("qualelia_data_explorer_inverted", 16, NearestAvailableSize),
                /// and QualeliaDataExplorerInverted(24) makes the same call with 24.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerInverted(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_inverted", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Mirrors the grey and green two-parameter overloads, with only the resource
                /// string changed.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerInverted(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_inverted", size, scalingMode);
                }

                /// <summary>
                /// The identifier must equal "qualelia_data_explorer_inverted", the same string
                /// used in the two overloads above.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_data_explorer_inverted")]
                public static System.Drawing.Image QualeliaDataExplorerInverted(MiraToStandardResolutions standardResolution)
                {
                    // Like every standard-resolution overload here, the call fixes the mode to
                    // NearestAvailableSize regardless of which enum member is passed.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_inverted", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The inverted border variant appends "_border_1px" to
                /// "qualelia_data_explorer_inverted", following the naming rule of the other
                /// Border1px methods.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerInvertedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_inverted_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Size has no default in this signature, so the optional scalingMode can only
                /// follow an explicit size.
                /// </summary>
                public static System.Drawing.Image QualeliaDataExplorerInvertedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_inverted_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute and the literal below both read
                /// "qualelia_data_explorer_inverted_border_1px", so they must change together.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_data_explorer_inverted_border_1px")]
                public static System.Drawing.Image QualeliaDataExplorerInvertedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_data_explorer_inverted_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The method name keeps the spelling Datcoordinator, and the resource string
                /// follows it as "qualelia_datcoordinator". Changing the spelling in only one of
                /// the two places would load a different resource from the one the method name
                /// suggests.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinator(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// QualeliaDatcoordinator(16, MiraToScalingModes.NearestAvailableSize) makes the
                /// same call as QualeliaDatcoordinator(16), which shows that the two int overloads
                /// agree whenever the mode is left at NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinator(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator", size, scalingMode);
                }

                /// <summary>
                /// The attribute and the load call both use "qualelia_datcoordinator". Renaming the
                /// resource file requires changing all three overloads and this attribute together.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator")]
                public static System.Drawing.Image QualeliaDatcoordinator(MiraToStandardResolutions standardResolution)
                {
                    // Casting the enum to int is the whole conversion, with no lookup table in
                    // between. The numeric value of the chosen member becomes the size.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Border1px forms of the datcoordinator icon load
                /// "qualelia_datcoordinator_border_1px" and take 16 as the default size.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Gives access to scaling modes other than NearestAvailableSize for the bordered
                /// datcoordinator icon.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Only this overload of the bordered datcoordinator family carries
                /// IconFileNameIdentifier, and its string equals the literal below.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The deinstaller variant adds "_deinstaller" before any border suffix, so the
                /// name becomes "qualelia_datcoordinator_deinstaller". Its bordered form appears
                /// further down as "qualelia_datcoordinator_deinstaller_border_1px".
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstaller(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Same forwarding as the other two-parameter overloads. Only the name string
                /// "qualelia_datcoordinator_deinstaller" distinguishes it.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstaller(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller", size, scalingMode);
                }

                /// <summary>
                /// The attribute string matches the deinstaller literal used by all three overloads
                /// in this family.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_deinstaller")]
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstaller(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The suffix order is state first, then border, so the name is
                /// "qualelia_datcoordinator_deinstaller_border_1px" and not
                /// "_border_1px_deinstaller".
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstallerBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorDeinstallerBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Tagged with the full bordered deinstaller name. The int overloads above it have
                /// no attribute.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_deinstaller_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorDeinstallerBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_deinstaller_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Loads "qualelia_datcoordinator_disconnected" at 16 pixels when called without an
                /// argument.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnected(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// An explicit scaling mode reaches GetSystemTrayImage only through this overload
                /// in the disconnected family.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnected(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected", size, scalingMode);
                }

                /// <summary>
                /// The attribute argument must equal "qualelia_datcoordinator_disconnected"
                /// exactly, because the load call below uses that same literal.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_disconnected")]
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnected(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The bordered disconnected icon follows the same suffix order, with the state
                /// name before "_border_1px".
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnectedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorDisconnectedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected_border_1px", size, scalingMode);
                }

                /// <summary>
                /// Standard-resolution access to the bordered disconnected icon, always with
                /// NearestAvailableSize.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_disconnected_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorDisconnectedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_disconnected_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The server icons add a "_server" segment after "qualelia_datcoordinator". Later
                /// suffixes such as "_disconnected", "_start" and "_stop" then follow that segment.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServer(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServer(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server", size, scalingMode);
                }

                /// <summary>
                /// The attribute names "qualelia_datcoordinator_server", which is the same literal
                /// the int overloads pass.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server")]
                public static System.Drawing.Image QualeliaDatcoordinatorServer(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The name combines the server and disconnected segments in that order:
                /// "qualelia_datcoordinator_server_disconnected".
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnected(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnected(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected", size, scalingMode);
                }

                /// <summary>
                /// The tag and the load literal must both be
                /// "qualelia_datcoordinator_server_disconnected".
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_disconnected")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnected(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The longest name in this family stacks three suffixes, giving
                /// "qualelia_datcoordinator_server_disconnected_border_1px". A change to any
                /// segment has to be made in all three overloads and in the attribute.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnectedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnectedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_disconnected_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerDisconnectedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_disconnected_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The server start icon loads "qualelia_datcoordinator_server_start", defaulting
                /// to 16 pixels.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStart(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStart(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start", size, scalingMode);
                }

                /// <summary>
                /// Tagged with the server start name, which matches the literal passed below.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_start")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStart(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered server start icon. Calling it with no argument resolves to a 16-pixel
                /// request with NearestAvailableSize.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStartBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStartBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_start_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStartBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_start_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The server stop icon pairs with the server start methods above, differing only
                /// in the "_stop" segment of the name.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStop(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStop(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop", size, scalingMode);
                }

                /// <summary>
                /// The attribute string equals "qualelia_datcoordinator_server_stop", which is also
                /// the literal in the call below.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_stop")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStop(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered server stop icon. A one-argument call binds here rather than to the
                /// two-parameter overload.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorServerStopBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorServerStopBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_server_stop_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorServerStopBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_server_stop_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The non-server start icon drops the "_server" segment, giving
                /// "qualelia_datcoordinator_start".
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStart(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStart(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start", size, scalingMode);
                }

                /// <summary>
                /// Tagged with "qualelia_datcoordinator_start". The int overloads for this name
                /// have no attribute.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_start")]
                public static System.Drawing.Image QualeliaDatcoordinatorStart(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStartBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStartBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_start_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorStartBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_start_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The non-server stop icon loads "qualelia_datcoordinator_stop" with the usual
                /// 16-pixel default.
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStop(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStop(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_stop")]
                public static System.Drawing.Image QualeliaDatcoordinatorStop(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered non-server stop icon, using the name
                /// "qualelia_datcoordinator_stop_border_1px".
                /// </summary>
                public static System.Drawing.Image QualeliaDatcoordinatorStopBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDatcoordinatorStopBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_datcoordinator_stop_border_1px")]
                public static System.Drawing.Image QualeliaDatcoordinatorStopBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_datcoordinator_stop_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The davis family repeats the datcoordinator pattern under the base name
                /// "qualelia_davis", with border, deinstaller, disconnected, start and stop
                /// variants. It has no server variants.
                /// </summary>
                public static System.Drawing.Image QualeliaDavis(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis", size, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Takes a size and an explicit mode for "qualelia_davis". Without a mode, a call
                /// binds to the overload above.
                /// </summary>
                public static System.Drawing.Image QualeliaDavis(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis", size, scalingMode);
                }

                /// <summary>
                /// The identifier equals the base resource name "qualelia_davis". Keep it aligned
                /// with the two int overloads above.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_davis")]
                public static System.Drawing.Image QualeliaDavis(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered davis icon. The default of 16 and the NearestAvailableSize mode match
                /// every other one-parameter overload here.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_border_1px")]
                public static System.Drawing.Image QualeliaDavisBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The name is "qualelia_davis_deinstaller", built with the same suffix order as
                /// the datcoordinator deinstaller.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDeinstaller(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDeinstaller(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller", size, scalingMode);
                }

                /// <summary>
                /// The attribute matches the davis deinstaller literal below.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_davis_deinstaller")]
                public static System.Drawing.Image QualeliaDavisDeinstaller(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Stacks the deinstaller and border suffixes onto "qualelia_davis", in that order.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDeinstallerBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDeinstallerBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_deinstaller_border_1px")]
                public static System.Drawing.Image QualeliaDavisDeinstallerBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_deinstaller_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Loads "qualelia_davis_disconnected". A call with the literal 0 binds here, not
                /// to the enum overload.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDisconnected(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDisconnected(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_disconnected")]
                public static System.Drawing.Image QualeliaDavisDisconnected(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered davis disconnected icon. The size is forwarded without a range check.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisDisconnectedBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisDisconnectedBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_disconnected_border_1px")]
                public static System.Drawing.Image QualeliaDavisDisconnectedBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_disconnected_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Davis start icon, named "qualelia_davis_start".
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStart(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStart(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_start")]
                public static System.Drawing.Image QualeliaDavisStart(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered davis start icon. The name ends with "_start_border_1px".
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStartBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStartBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start_border_1px", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_start_border_1px")]
                public static System.Drawing.Image QualeliaDavisStartBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_start_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Davis stop icon, named "qualelia_davis_stop", with a 16-pixel default.
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStop(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStop(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop", size, scalingMode);
                }

                [Attributes.IconFileNameIdentifier("qualelia_davis_stop")]
                public static System.Drawing.Image QualeliaDavisStop(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered davis stop icon, named "qualelia_davis_stop_border_1px".
                /// </summary>
                public static System.Drawing.Image QualeliaDavisStopBorder1px(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDavisStopBorder1px(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop_border_1px", size, scalingMode);
                }

                /// <summary>
                /// The attribute string is the full bordered davis stop name, identical to the
                /// literal below.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_davis_stop_border_1px")]
                public static System.Drawing.Image QualeliaDavisStopBorder1px(MiraToStandardResolutions standardResolution)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_davis_stop_border_1px", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// The dongleviewer icon uses the single-word segment "dongleviewer" exactly as the
                /// method name spells it, giving "qualelia_dongleviewer".
                /// </summary>
                public static System.Drawing.Image QualeliaDongleviewer(int size = 16)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer", size, MiraToScalingModes.NearestAvailableSize);
                }

                public static System.Drawing.Image QualeliaDongleviewer(int size, MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                {
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer", size, scalingMode);
                }

                /// <summary>
                /// The attribute string must match "qualelia_dongleviewer" as used by the int
                /// overloads.
                /// </summary>
                [Attributes.IconFileNameIdentifier("qualelia_dongleviewer")]
                public static System.Drawing.Image QualeliaDongleviewer(MiraToStandardResolutions standardResolution)
                {
                    // A cast enum value of, say, 32 becomes
                    // GetSystemTrayImage("qualelia_dongleviewer", 32, NearestAvailableSize).
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer", (int) standardResolution, MiraToScalingModes.NearestAvailableSize);
                }

                /// <summary>
                /// Bordered dongleviewer icon. Calling it with no argument requests 16 pixels of
                /// "qualelia_dongleviewer_border_1px".
                /// </summary>
                public static System.Drawing.Image QualeliaDongleviewerBorder1px(int size = 16)
                {
                    // Passes the caller's size and the fixed NearestAvailableSize mode. The name
                    // string has to match the resource exactly, including the "_border_1px"
                    // suffix.
                    return AssemblyStreamHelper.GetSystemTrayImage("qualelia_dongleviewer_border_1px", size, MiraToScalingModes.NearestAvailableSize);
                }
            }
        }
    }
}
