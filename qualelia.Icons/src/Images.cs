/*
 * Static methods here turn a picture request into a call to AssemblyStreamHelper.GetGuiImage and
 * return the System.Drawing.Image it gives back. Each call passes a fixed snake_case resource
 * name, a pixel size and a scaling mode. Most pictures come as three overloads. The size-only form
 * defaults to 16 and uses NearestAvailableSize. The size-and-mode form is reached by C# overload
 * resolution only when a mode is written in the call. The standard-resolution form casts the enum
 * to int to get the size. The IconFileNameIdentifier attribute on the standard-resolution form
 * repeats the resource name, so the two strings change together. No state is kept, and the methods
 * may be called in any order.
 */
using System.CodeDom.Compiler;
using qualelia.Attributes;
using System.Drawing;

namespace qualelia
{
    namespace Icons
    {
        namespace Gui 
        {
            namespace All
            {
                public partial class Images
                {

                    /// <summary>
                    /// The attribute string is kept equal to the resource name passed to
                    /// GetGuiImage.
                    /// </summary>
                    [IconFileNameIdentifier("thumb_up")]
                    public static Image ThumbUp(MiraToStandardResolutions standardResolution)
                    {
                        // A standard resolution always uses NearestAvailableSize. This form offers
                        // no way to choose a mode.
                        return AssemblyStreamHelper.GetGuiImage("thumb_up", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Timeline() with no argument asks for "timeline" at 16 pixels with
                    /// NearestAvailableSize, and Timeline(24) asks for 24 pixels with the same
                    /// mode.
                    /// </summary>
                    public static Image Timeline(int size = 16)
                    {
                        // The mode is fixed here, so a caller who wants another mode has to pass
                        // it and reach the two-argument overload.
                        return AssemblyStreamHelper.GetGuiImage("timeline", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// A call with only a size, such as Timeline(32), binds to the size-only
                    /// overload above. C# prefers the candidate that needs no default argument
                    /// filled in, so this overload runs only when a scaling mode is passed
                    /// explicitly.
                    /// </summary>
                    public static Image Timeline(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go through unchanged. No check on zero or negative sizes
                        // happens at this level, so any such value reaches GetGuiImage as given.
                        return AssemblyStreamHelper.GetGuiImage("timeline", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute sits on the standard-resolution overload and carries the same
                    /// name as the GetGuiImage call in its body, so renaming the picture means
                    /// changing both strings together.
                    /// </summary>
                    [IconFileNameIdentifier("timeline")]
                    public static Image Timeline(MiraToStandardResolutions standardResolution)
                    {
                        // The enum member's underlying number is passed in the size position. The
                        // enum values therefore double as pixel sizes, and renumbering a member
                        // changes the size every standard-resolution call asks for.
                        return AssemblyStreamHelper.GetGuiImage("timeline", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TimeBasedDivided() loads "time_based_divided" at 16 pixels. The C# method
                    /// name plays no part in the lookup, only the string does.
                    /// </summary>
                    public static Image TimeBasedDivided(int size = 16)
                    {
                        // TimeBasedDivided(0) binds here rather than to the enum overload. The
                        // literal 0 reaches the int parameter by an identity conversion, which C#
                        // ranks above its conversion to the enum, so the call asks for 0 pixels.
                        return AssemblyStreamHelper.GetGuiImage("time_based_divided", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Passing a mode here is the only way to get something other than
                    /// NearestAvailableSize for this picture.
                    /// </summary>
                    public static Image TimeBasedDivided(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Passing NearestAvailableSize explicitly makes this call request exactly
                        // what the size-only form above requests for the same size.
                        return AssemblyStreamHelper.GetGuiImage("time_based_divided", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute string keeps the underscores of the resource name, not the
                    /// PascalCase method name.
                    /// </summary>
                    [IconFileNameIdentifier("time_based_divided")]
                    public static Image TimeBasedDivided(MiraToStandardResolutions standardResolution)
                    {
                        // The size comes only from the enum's numeric value, so two enum members
                        // with equal values would fetch the same picture size here.
                        return AssemblyStreamHelper.GetGuiImage("time_based_divided", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TimeBasedSignalLoaded(48) requests "time_based_signal_loaded" at 48 pixels.
                    /// </summary>
                    public static Image TimeBasedSignalLoaded(int size = 16)
                    {
                        // Nothing at this level caches the result, so each call goes to
                        // GetGuiImage again with the same name, size and mode.
                        return AssemblyStreamHelper.GetGuiImage("time_based_signal_loaded", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TimeBasedSignalLoaded(48, mode) lands here, and so does
                    /// TimeBasedSignalLoaded(size: 48, scalingMode: mode). A call naming only
                    /// scalingMode matches no overload and fails to compile, because size has no
                    /// default in this form.
                    /// </summary>
                    public static Image TimeBasedSignalLoaded(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The mode the caller picks is the mode GetGuiImage receives for
                        // "time_based_signal_loaded", with no substitution in between.
                        return AssemblyStreamHelper.GetGuiImage("time_based_signal_loaded", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute and resource string must stay identical,
                    /// "time_based_signal_loaded" in both places.
                    /// </summary>
                    [IconFileNameIdentifier("time_based_signal_loaded")]
                    public static Image TimeBasedSignalLoaded(MiraToStandardResolutions standardResolution)
                    {
                        // The string here, the attribute above and the two size-based bodies must
                        // all read "time_based_signal_loaded" for the three forms to load one
                        // picture.
                        return AssemblyStreamHelper.GetGuiImage("time_based_signal_loaded", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The resource name ends in "load_nok", not "loaded_nok". The method name
                    /// mirrors that, so a search by either spelling finds the same picture.
                    /// </summary>
                    public static Image TimeBasedSignalLoadNok(int size = 16)
                    {
                        // TimeBasedSignalLoadNok() fills in 16 and requests
                        // "time_based_signal_load_nok" at that size with NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("time_based_signal_load_nok", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only a call that writes out a scaling mode reaches this form.
                    /// TimeBasedSignalLoadNok(20) stays with the size-only form.
                    /// </summary>
                    public static Image TimeBasedSignalLoadNok(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // No clamping or rounding of the size happens before the call, so 20
                        // reaches GetGuiImage as 20, and the choice of a matching picture is left
                        // to it and the mode.
                        return AssemblyStreamHelper.GetGuiImage("time_based_signal_load_nok", size, scalingMode);
                    }

                    /// <summary>
                    /// Same pairing rule: the attribute names "time_based_signal_load_nok", as the
                    /// body does.
                    /// </summary>
                    [IconFileNameIdentifier("time_based_signal_load_nok")]
                    public static Image TimeBasedSignalLoadNok(MiraToStandardResolutions standardResolution)
                    {
                        // A caller holding a standard resolution who needs another mode can pass
                        // (int)resolution and the mode to the two-argument form. That request has
                        // the same size this body computes.
                        return AssemblyStreamHelper.GetGuiImage("time_based_signal_load_nok", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TimeLength() resolves to GetGuiImage("time_length", 16,
                    /// NearestAvailableSize).
                    /// </summary>
                    public static Image TimeLength(int size = 16)
                    {
                        // Every size-only form here defaults to 16, so changing this literal for
                        // one picture leaves the others at 16.
                        return AssemblyStreamHelper.GetGuiImage("time_length", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Omitting the mode here is never reached by a one-argument call, because
                    /// TimeLength(16) binds to the size-only overload.
                    /// </summary>
                    public static Image TimeLength(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // A delegate of type Func<int, MiraToScalingModes, Image> can bind to the
                        // TimeLength method group only through this form, because delegate
                        // conversion takes no default values into account.
                        return AssemblyStreamHelper.GetGuiImage("time_length", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute sits on the standard-resolution overload, not on the
                    /// size-based ones, and its string matches the body below.
                    /// </summary>
                    [IconFileNameIdentifier("time_length")]
                    public static Image TimeLength(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's numeric value is passed as the size. An enum member whose
                        // value were 32 would ask for "time_length" at 32 pixels.
                        return AssemblyStreamHelper.GetGuiImage("time_length", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// ToolboxService loads "toolbox_service". Changing the string, not the method,
                    /// is what switches the picture.
                    /// </summary>
                    public static Image ToolboxService(int size = 16)
                    {
                        // ToolboxService(48) passes 48 with NearestAvailableSize. The method adds
                        // no handling of its own, so any exception from GetGuiImage reaches the
                        // caller.
                        return AssemblyStreamHelper.GetGuiImage("toolbox_service", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Converting the method group ToolboxService to Func&lt;int, Image&gt; picks
                    /// the size-only form. Optional parameters are not filled in for delegate
                    /// conversions, and this form needs two arguments.
                    /// </summary>
                    public static Image ToolboxService(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The scalingMode is forwarded without inspection, so this method acts the
                        // same for every mode value and leaves its meaning to GetGuiImage.
                        return AssemblyStreamHelper.GetGuiImage("toolbox_service", size, scalingMode);
                    }

                    /// <summary>
                    /// The enum cast supplies the size, and the mode stays NearestAvailableSize for
                    /// every standard resolution.
                    /// </summary>
                    [IconFileNameIdentifier("toolbox_service")]
                    public static Image ToolboxService(MiraToStandardResolutions standardResolution)
                    {
                        // This uses the same name string as the two forms above, so all three
                        // ToolboxService overloads draw on one resource and differ only in how
                        // size and mode are supplied.
                        return AssemblyStreamHelper.GetGuiImage("toolbox_service", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TrashBin() loads "trash_bin" at 16 pixels.
                    /// </summary>
                    public static Image TrashBin(int size = 16)
                    {
                        // TrashBin(size: 32), with a named argument, also binds here, by the same
                        // default-parameter tie-break as TrashBin(32).
                        return AssemblyStreamHelper.GetGuiImage("trash_bin", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TrashBin(32, MiraToScalingModes.NearestAvailableSize) arrives here and makes
                    /// the same request as TrashBin(32).
                    /// </summary>
                    public static Image TrashBin(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The arguments keep the order used by the other GetGuiImage calls here:
                        // name first, then size, then mode.
                        return AssemblyStreamHelper.GetGuiImage("trash_bin", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute and the lookup name are both "trash_bin".
                    /// </summary>
                    [IconFileNameIdentifier("trash_bin")]
                    public static Image TrashBin(MiraToStandardResolutions standardResolution)
                    {
                        // The standard-resolution form gives one fixed size per enum member, so a
                        // caller that uses only this form can ask for "trash_bin" at no other
                        // size.
                        return AssemblyStreamHelper.GetGuiImage("trash_bin", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TwoDimensionalData keeps the words spelled out in the resource name,
                    /// "two_dimensional_data", with no digits.
                    /// </summary>
                    public static Image TwoDimensionalData(int size = 16)
                    {
                        // TwoDimensionalData() requests 16 pixels. A caller wanting 32 passes 32
                        // and keeps the same fixed mode.
                        return AssemblyStreamHelper.GetGuiImage("two_dimensional_data", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This is the form to use for any mode other than NearestAvailableSize. It
                    /// only forwards and keeps no record of earlier calls.
                    /// </summary>
                    public static Image TwoDimensionalData(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The lookup string is a plain literal, so the compiler does not check it
                        // against the resource that exists.
                        return AssemblyStreamHelper.GetGuiImage("two_dimensional_data", size, scalingMode);
                    }

                    /// <summary>
                    /// This attribute string has to match "two_dimensional_data" exactly, including
                    /// case.
                    /// </summary>
                    [IconFileNameIdentifier("two_dimensional_data")]
                    public static Image TwoDimensionalData(MiraToStandardResolutions standardResolution)
                    {
                        // Casting the enum yields its numeric value, which becomes the requested
                        // size of "two_dimensional_data".
                        return AssemblyStreamHelper.GetGuiImage("two_dimensional_data", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TypoBoxed(20) requests "typo_boxed" at 20 pixels with NearestAvailableSize.
                    /// </summary>
                    public static Image TypoBoxed(int size = 16)
                    {
                        // TypoBoxed() uses the default 16, so it and TypoBoxed(16) make identical
                        // requests.
                        return AssemblyStreamHelper.GetGuiImage("typo_boxed", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// An explicit mode routes the call here. Size has no default in this form, so
                    /// the mode cannot be passed alone.
                    /// </summary>
                    public static Image TypoBoxed(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The Image from GetGuiImage is returned to the caller without change.
                        return AssemblyStreamHelper.GetGuiImage("typo_boxed", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute string "typo_boxed" is the same text as the resource names in
                    /// the TypoBoxed bodies, which keeps the three forms bound to one picture.
                    /// </summary>
                    [IconFileNameIdentifier("typo_boxed")]
                    public static Image TypoBoxed(MiraToStandardResolutions standardResolution)
                    {
                        // Of the three TypoBoxed forms here, only this one carries the attribute,
                        // so reading it by reflection means looking at this overload.
                        return AssemblyStreamHelper.GetGuiImage("typo_boxed", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The resource name spells the colour "grey", and the user pictures further
                    /// down spell it "gray". Each string must be kept as written.
                    /// </summary>
                    public static Image TypoBoxedFilledGrey(int size = 16)
                    {
                        // TypoBoxedFilledGrey(24) would request "typo_boxed_filled_grey" at 24
                        // pixels, and the call with no argument requests it at 16.
                        return AssemblyStreamHelper.GetGuiImage("typo_boxed_filled_grey", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only a call that names a mode reaches this form for
                    /// "typo_boxed_filled_grey".
                    /// </summary>
                    public static Image TypoBoxedFilledGrey(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The mode is not compared with NearestAvailableSize here, so every value,
                        // the default included, goes through as it is.
                        return AssemblyStreamHelper.GetGuiImage("typo_boxed_filled_grey", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute copies the "grey" spelling of the lookup name.
                    /// </summary>
                    [IconFileNameIdentifier("typo_boxed_filled_grey")]
                    public static Image TypoBoxedFilledGrey(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's number becomes the size, and the "grey" spelling appears here
                        // a third time.
                        return AssemblyStreamHelper.GetGuiImage("typo_boxed_filled_grey", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TypoLabel() loads "typo_label" at 16 pixels.
                    /// </summary>
                    public static Image TypoLabel(int size = 16)
                    {
                        // TypoLabel() supplies 16 for the size and keeps the mode at
                        // NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("typo_label", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TypoLabel(16, mode) comes here. With mode equal to NearestAvailableSize the
                    /// request equals TypoLabel().
                    /// </summary>
                    public static Image TypoLabel(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Nothing is stored between calls, so the TypoLabel methods may be called
                        // in any order and any number of times.
                        return AssemblyStreamHelper.GetGuiImage("typo_label", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute text must equal "typo_label", the string used in the body
                    /// below.
                    /// </summary>
                    [IconFileNameIdentifier("typo_label")]
                    public static Image TypoLabel(MiraToStandardResolutions standardResolution)
                    {
                        // The numeric value of standardResolution alone decides the size of
                        // "typo_label". No lookup table sits between the enum and the pixel count.
                        return AssemblyStreamHelper.GetGuiImage("typo_label", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// "typo_label_multistate" is one word after "label", so it carries no
                    /// underscore between "multi" and "state".
                    /// </summary>
                    public static Image TypoLabelMultistate(int size = 16)
                    {
                        // TypoLabelMultistate() asks for "typo_label_multistate" at 16 pixels with
                        // NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("typo_label_multistate", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// TypoLabelMultistate(24, MiraToScalingModes.NearestAvailableSize) picks this
                    /// form, because the other int form takes only one parameter.
                    /// </summary>
                    public static Image TypoLabelMultistate(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // This acts like the size-only form, except that the mode comes from the
                        // caller.
                        return AssemblyStreamHelper.GetGuiImage("typo_label_multistate", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute repeats the resource name used in the bodies,
                    /// "typo_label_multistate".
                    /// </summary>
                    [IconFileNameIdentifier("typo_label_multistate")]
                    public static Image TypoLabelMultistate(MiraToStandardResolutions standardResolution)
                    {
                        // The size comes from the enum cast, and the mode stays at
                        // NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("typo_label_multistate", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Undo() loads "undo" at the default of 16 pixels.
                    /// </summary>
                    public static Image Undo(int size = 16)
                    {
                        // Undo() and Undo(16) make the same request, because 16 is what the
                        // default fills in.
                        return AssemblyStreamHelper.GetGuiImage("undo", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Undo(24, mode) reaches this form with whatever mode the caller named.
                    /// </summary>
                    public static Image Undo(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Only the first string argument differs between this body and the other
                        // two-argument forms, so a change to the call's shape has to be made in
                        // each of them alike.
                        return AssemblyStreamHelper.GetGuiImage("undo", size, scalingMode);
                    }

                    /// <summary>
                    /// Any value of the enum is accepted, because the cast to int performs no range
                    /// check.
                    /// </summary>
                    [IconFileNameIdentifier("undo")]
                    public static Image Undo(MiraToStandardResolutions standardResolution)
                    {
                        // The cast gives the enum's number, which reaches GetGuiImage as the size
                        // of "undo".
                        return AssemblyStreamHelper.GetGuiImage("undo", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Upload(32) loads "upload" at 32 pixels.
                    /// </summary>
                    public static Image Upload(int size = 16)
                    {
                        // Upload() with no argument asks for "upload" at 16 pixels.
                        return AssemblyStreamHelper.GetGuiImage("upload", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// With a mode given, Upload(32, mode) comes here and passes both values on.
                    /// </summary>
                    public static Image Upload(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The caller's mode replaces the fixed NearestAvailableSize of the
                        // size-only form. Everything else is the same as that form.
                        return AssemblyStreamHelper.GetGuiImage("upload", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute "upload" is the string the body below passes to GetGuiImage.
                    /// </summary>
                    [IconFileNameIdentifier("upload")]
                    public static Image Upload(MiraToStandardResolutions standardResolution)
                    {
                        // A standard resolution becomes the requested size through its numeric
                        // value, and the mode is NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("upload", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The user group pictures share the prefix "user_person_group", and colour and
                    /// action are appended as further segments.
                    /// </summary>
                    public static Image UserPersonGroup(int size = 16)
                    {
                        // UserPersonGroup() asks for "user_person_group" at 16 pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form is reached only when the call names a mode, for example
                    /// UserPersonGroup(24, mode).
                    /// </summary>
                    public static Image UserPersonGroup(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go through as received for "user_person_group".
                        return AssemblyStreamHelper.GetGuiImage("user_person_group", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute names "user_person_group", the base name of the group pictures
                    /// that follow.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_group")]
                    public static Image UserPersonGroup(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's number supplies the size. The name stays the base group name,
                        // with no colour or action segment.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// "user_person_group_add" adds the action suffix directly to the base group
                    /// name.
                    /// </summary>
                    public static Image UserPersonGroupAdd(int size = 16)
                    {
                        // UserPersonGroupAdd(24) asks for "user_person_group_add" at 24 pixels
                        // with NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_add", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Naming a mode routes the call here, and the size still has to be given
                    /// first.
                    /// </summary>
                    public static Image UserPersonGroupAdd(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The caller's size and mode go on unchanged with "user_person_group_add".
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_add", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute text matches the lookup name "user_person_group_add".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_group_add")]
                    public static Image UserPersonGroupAdd(MiraToStandardResolutions standardResolution)
                    {
                        // The standard-resolution value becomes the size, and the mode is fixed at
                        // NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_add", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Colour comes before the action in these names, as in
                    /// "user_person_group_blue_add" below.
                    /// </summary>
                    public static Image UserPersonGroupBlue(int size = 16)
                    {
                        // UserPersonGroupBlue() fills in 16 and requests the blue group picture.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// A mode chosen by the caller reaches GetGuiImage for this picture only
                    /// through this form.
                    /// </summary>
                    public static Image UserPersonGroupBlue(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both arguments pass through with "user_person_group_blue".
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute names "user_person_group_blue", matching all three bodies.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_group_blue")]
                    public static Image UserPersonGroupBlue(MiraToStandardResolutions standardResolution)
                    {
                        // The enum cast gives the size, and NearestAvailableSize is the mode.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The order is blue then add, and reversing it would name a different
                    /// resource.
                    /// </summary>
                    public static Image UserPersonGroupBlueAdd(int size = 16)
                    {
                        // UserPersonGroupBlueAdd() asks for "user_person_group_blue_add" at 16
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue_add", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The mode comes from the caller and the size is taken as passed. This form
                    /// fills in nothing itself.
                    /// </summary>
                    public static Image UserPersonGroupBlueAdd(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Only this string tells the blue add picture apart from
                        // "user_person_group_add".
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue_add", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute and lookup both read "user_person_group_blue_add".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_group_blue_add")]
                    public static Image UserPersonGroupBlueAdd(MiraToStandardResolutions standardResolution)
                    {
                        // The enum value is the size, and the mode stays NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue_add", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// UserPersonGroupBlueDelete loads "user_person_group_blue_delete".
                    /// </summary>
                    public static Image UserPersonGroupBlueDelete(int size = 16)
                    {
                        // UserPersonGroupBlueDelete(32) requests the blue delete picture at 32
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue_delete", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This is called only with an explicit mode, because one-argument calls stay
                    /// with the size-only form.
                    /// </summary>
                    public static Image UserPersonGroupBlueDelete(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go through to GetGuiImage with
                        // "user_person_group_blue_delete".
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue_delete", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute repeats "user_person_group_blue_delete" word for word.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_group_blue_delete")]
                    public static Image UserPersonGroupBlueDelete(MiraToStandardResolutions standardResolution)
                    {
                        // The cast enum is the size and the mode is fixed, with the same name as
                        // the two forms above.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_blue_delete", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The plain delete variant has no colour segment: "user_person_group_delete".
                    /// </summary>
                    public static Image UserPersonGroupDelete(int size = 16)
                    {
                        // UserPersonGroupDelete() requests "user_person_group_delete" at 16
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_delete", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form is reached only by calls that name a mode, such as
                    /// UserPersonGroupDelete(24, mode).
                    /// </summary>
                    public static Image UserPersonGroupDelete(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both arguments are forwarded as given, with no check on either.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_delete", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute text and lookup name are both "user_person_group_delete".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_group_delete")]
                    public static Image UserPersonGroupDelete(MiraToStandardResolutions standardResolution)
                    {
                        // The standard resolution's number becomes the size of the plain delete
                        // picture.
                        return AssemblyStreamHelper.GetGuiImage("user_person_group_delete", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The single-user pictures follow the same scheme as the group ones, with
                    /// "single" in place of "group".
                    /// </summary>
                    public static Image UserPersonSingle(int size = 16)
                    {
                        // UserPersonSingle() requests "user_person_single" at 16 pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// UserPersonSingle(24, mode) arrives here with the caller's mode.
                    /// </summary>
                    public static Image UserPersonSingle(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode are forwarded for "user_person_single" without checks.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute holds "user_person_single", the base name of the single-user
                    /// pictures.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single")]
                    public static Image UserPersonSingle(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's value is used as the size of the base single-user picture.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// UserPersonSingleAdd() requests "user_person_single_add" at 16 pixels.
                    /// </summary>
                    public static Image UserPersonSingleAdd(int size = 16)
                    {
                        // UserPersonSingleAdd(32) passes 32, and a call with no argument passes
                        // 16, both with NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_add", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Writing a mode in the call is what selects this form over the size-only one.
                    /// </summary>
                    public static Image UserPersonSingleAdd(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode pass on with "user_person_single_add".
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_add", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute and resource name are both "user_person_single_add".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_add")]
                    public static Image UserPersonSingleAdd(MiraToStandardResolutions standardResolution)
                    {
                        // The cast enum gives the size, and the mode is NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_add", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The colour segment sits after "single", giving "user_person_single_blue".
                    /// </summary>
                    public static Image UserPersonSingleBlue(int size = 16)
                    {
                        // UserPersonSingleBlue() asks for the blue single-user picture at 16
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only calls with an explicit mode come here.
                    /// </summary>
                    public static Image UserPersonSingleBlue(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both values are forwarded with "user_person_single_blue".
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute matches the lookup string "user_person_single_blue".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_blue")]
                    public static Image UserPersonSingleBlue(MiraToStandardResolutions standardResolution)
                    {
                        // The enum number is the size, and the mode is fixed.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The order is blue then add, so the name is "user_person_single_blue_add".
                    /// </summary>
                    public static Image UserPersonSingleBlueAdd(int size = 16)
                    {
                        // UserPersonSingleBlueAdd(48) requests 48 pixels with
                        // NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue_add", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form receives calls that name a mode. Size comes first and has no
                    /// default here.
                    /// </summary>
                    public static Image UserPersonSingleBlueAdd(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The caller's size and mode reach GetGuiImage with
                        // "user_person_single_blue_add".
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue_add", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute text equals the lookup name "user_person_single_blue_add".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_blue_add")]
                    public static Image UserPersonSingleBlueAdd(MiraToStandardResolutions standardResolution)
                    {
                        // The enum value is the size and NearestAvailableSize is the mode.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue_add", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// UserPersonSingleBlueDelete(24) requests "user_person_single_blue_delete" at
                    /// 24 pixels.
                    /// </summary>
                    public static Image UserPersonSingleBlueDelete(int size = 16)
                    {
                        // UserPersonSingleBlueDelete() fills in 16 for the size.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue_delete", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form is reached when the mode is written in the call.
                    /// </summary>
                    public static Image UserPersonSingleBlueDelete(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go on unchanged with the blue delete name.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue_delete", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute repeats "user_person_single_blue_delete" exactly.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_blue_delete")]
                    public static Image UserPersonSingleBlueDelete(MiraToStandardResolutions standardResolution)
                    {
                        // The enum cast supplies the size of the blue delete picture.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_blue_delete", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This is the longest name in the set, "user_person_single_boxed_filled_blue",
                    /// and every segment is part of the lookup.
                    /// </summary>
                    public static Image UserPersonSingleBoxedFilledBlue(int size = 16)
                    {
                        // UserPersonSingleBoxedFilledBlue() requests the boxed, filled blue
                        // picture at 16 pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_boxed_filled_blue", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// A call naming a mode, such as UserPersonSingleBoxedFilledBlue(24, mode),
                    /// reaches this form.
                    /// </summary>
                    public static Image UserPersonSingleBoxedFilledBlue(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The long name and the caller's size and mode pass through as given.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_boxed_filled_blue", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute and all three bodies share
                    /// "user_person_single_boxed_filled_blue".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_boxed_filled_blue")]
                    public static Image UserPersonSingleBoxedFilledBlue(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's number becomes the size, and the mode is fixed.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_boxed_filled_blue", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The delete variant carries no colour segment.
                    /// </summary>
                    public static Image UserPersonSingleDelete(int size = 16)
                    {
                        // UserPersonSingleDelete(20) requests "user_person_single_delete" at 20
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_delete", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only calls with an explicit mode get here.
                    /// </summary>
                    public static Image UserPersonSingleDelete(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both arguments are forwarded with no change.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_delete", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute names "user_person_single_delete", as the bodies do.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_delete")]
                    public static Image UserPersonSingleDelete(MiraToStandardResolutions standardResolution)
                    {
                        // The cast enum is the size and NearestAvailableSize is the mode.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_delete", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The "gray" spelling here differs from "grey" in TypoBoxedFilledGrey, and
                    /// both are used exactly as written.
                    /// </summary>
                    public static Image UserPersonSingleGray(int size = 16)
                    {
                        // UserPersonSingleGray() asks for the gray single-user picture at 16
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_gray", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form is reached only when the call includes a mode.
                    /// </summary>
                    public static Image UserPersonSingleGray(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode pass on with "user_person_single_gray".
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_gray", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute keeps the "gray" spelling of the lookup string.
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_gray")]
                    public static Image UserPersonSingleGray(MiraToStandardResolutions standardResolution)
                    {
                        // The enum value is the size, and the mode stays NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_gray", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// "gray_light" puts the shade after the colour, not before it.
                    /// </summary>
                    public static Image UserPersonSingleGrayLight(int size = 16)
                    {
                        // UserPersonSingleGrayLight(24) asks for "user_person_single_gray_light"
                        // at 24 pixels.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_gray_light", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// A mode named by the caller routes the call here.
                    /// </summary>
                    public static Image UserPersonSingleGrayLight(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both arguments go on unchanged with the light gray name.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_gray_light", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute text and lookup name are both "user_person_single_gray_light".
                    /// </summary>
                    [IconFileNameIdentifier("user_person_single_gray_light")]
                    public static Image UserPersonSingleGrayLight(MiraToStandardResolutions standardResolution)
                    {
                        // The cast enum supplies the size, and the mode is fixed.
                        return AssemblyStreamHelper.GetGuiImage("user_person_single_gray_light", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Verify() loads "verify" at 16 pixels.
                    /// </summary>
                    public static Image Verify(int size = 16)
                    {
                        // Verify(32) requests "verify" at 32 pixels.
                        return AssemblyStreamHelper.GetGuiImage("verify", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only calls that write a mode reach this form.
                    /// </summary>
                    public static Image Verify(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go through to GetGuiImage with "verify".
                        return AssemblyStreamHelper.GetGuiImage("verify", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute string "verify" is the lookup name used in the body.
                    /// </summary>
                    [IconFileNameIdentifier("verify")]
                    public static Image Verify(MiraToStandardResolutions standardResolution)
                    {
                        // The enum number is the size and NearestAvailableSize is the mode.
                        return AssemblyStreamHelper.GetGuiImage("verify", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// The digit group stays its own segment: View2dTop maps to "view_2d_top".
                    /// </summary>
                    public static Image View2dTop(int size = 16)
                    {
                        // View2dTop() asks for "view_2d_top" at 16 pixels.
                        return AssemblyStreamHelper.GetGuiImage("view_2d_top", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// With an explicit mode, View2dTop(24, mode) lands here.
                    /// </summary>
                    public static Image View2dTop(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The caller's size and mode are forwarded unchanged.
                        return AssemblyStreamHelper.GetGuiImage("view_2d_top", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute keeps "2d" lowercase, as the lookup name does.
                    /// </summary>
                    [IconFileNameIdentifier("view_2d_top")]
                    public static Image View2dTop(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's number becomes the size of "view_2d_top".
                        return AssemblyStreamHelper.GetGuiImage("view_2d_top", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// View3dSurface maps to "view_3d_surface", with "3d" kept lowercase.
                    /// </summary>
                    public static Image View3dSurface(int size = 16)
                    {
                        // View3dSurface(32) asks for 32 pixels with NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("view_3d_surface", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only calls naming a mode reach this form.
                    /// </summary>
                    public static Image View3dSurface(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode are passed on as given.
                        return AssemblyStreamHelper.GetGuiImage("view_3d_surface", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute and lookup name are both "view_3d_surface".
                    /// </summary>
                    [IconFileNameIdentifier("view_3d_surface")]
                    public static Image View3dSurface(MiraToStandardResolutions standardResolution)
                    {
                        // The cast enum is the size, and the mode is fixed.
                        return AssemblyStreamHelper.GetGuiImage("view_3d_surface", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// View3dWireframe maps to "view_3d_wireframe", and "wireframe" is a single
                    /// segment.
                    /// </summary>
                    public static Image View3dWireframe(int size = 16)
                    {
                        // View3dWireframe() fills in 16 for "view_3d_wireframe".
                        return AssemblyStreamHelper.GetGuiImage("view_3d_wireframe", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form takes the calls that name a mode.
                    /// </summary>
                    public static Image View3dWireframe(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both arguments pass through to GetGuiImage.
                        return AssemblyStreamHelper.GetGuiImage("view_3d_wireframe", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute text equals the lookup name "view_3d_wireframe".
                    /// </summary>
                    [IconFileNameIdentifier("view_3d_wireframe")]
                    public static Image View3dWireframe(MiraToStandardResolutions standardResolution)
                    {
                        // The enum's value sets the size, and the mode stays NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("view_3d_wireframe", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// WarningYellowFilled() requests "warning_yellow_filled" at 16 pixels.
                    /// </summary>
                    public static Image WarningYellowFilled(int size = 16)
                    {
                        // WarningYellowFilled(24) requests the filled yellow warning picture at 24
                        // pixels.
                        return AssemblyStreamHelper.GetGuiImage("warning_yellow_filled", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// This form is reached when the call includes a mode.
                    /// </summary>
                    public static Image WarningYellowFilled(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go on unchanged with "warning_yellow_filled".
                        return AssemblyStreamHelper.GetGuiImage("warning_yellow_filled", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute repeats "warning_yellow_filled" as the bodies spell it.
                    /// </summary>
                    [IconFileNameIdentifier("warning_yellow_filled")]
                    public static Image WarningYellowFilled(MiraToStandardResolutions standardResolution)
                    {
                        // The enum number is the size, and the mode is fixed.
                        return AssemblyStreamHelper.GetGuiImage("warning_yellow_filled", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Waterfall(64) requests "waterfall" at 64 pixels with NearestAvailableSize.
                    /// </summary>
                    public static Image Waterfall(int size = 16)
                    {
                        // Waterfall() uses the default 16 pixels with the same fixed mode as a
                        // sized call.
                        return AssemblyStreamHelper.GetGuiImage("waterfall", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only calls with a written mode come here.
                    /// </summary>
                    public static Image Waterfall(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The caller's size and mode pass through with "waterfall".
                        return AssemblyStreamHelper.GetGuiImage("waterfall", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute and body share the name "waterfall".
                    /// </summary>
                    [IconFileNameIdentifier("waterfall")]
                    public static Image Waterfall(MiraToStandardResolutions standardResolution)
                    {
                        // The cast enum becomes the size of "waterfall".
                        return AssemblyStreamHelper.GetGuiImage("waterfall", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// WindowPropertiesSettings loads "window_properties_settings".
                    /// </summary>
                    public static Image WindowPropertiesSettings(int size = 16)
                    {
                        // WindowPropertiesSettings(32) asks for 32 pixels with
                        // NearestAvailableSize.
                        return AssemblyStreamHelper.GetGuiImage("window_properties_settings", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// A call naming a mode reaches this form.
                    /// </summary>
                    public static Image WindowPropertiesSettings(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Both arguments are forwarded with "window_properties_settings".
                        return AssemblyStreamHelper.GetGuiImage("window_properties_settings", size, scalingMode);
                    }

                    /// <summary>
                    /// The attribute text is "window_properties_settings", as in the bodies.
                    /// </summary>
                    [IconFileNameIdentifier("window_properties_settings")]
                    public static Image WindowPropertiesSettings(MiraToStandardResolutions standardResolution)
                    {
                        // The enum value is the size, and the mode is fixed.
                        return AssemblyStreamHelper.GetGuiImage("window_properties_settings", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// WindowWatch() loads "window_watch" at 16 pixels.
                    /// </summary>
                    public static Image WindowWatch(int size = 16)
                    {
                        // WindowWatch(24) requests "window_watch" at 24 pixels.
                        return AssemblyStreamHelper.GetGuiImage("window_watch", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Only calls with an explicit mode get here.
                    /// </summary>
                    public static Image WindowWatch(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // Size and mode go through unchanged.
                        return AssemblyStreamHelper.GetGuiImage("window_watch", size, scalingMode);
                    }

                    /// <summary>
                    /// Attribute and lookup name are both "window_watch".
                    /// </summary>
                    [IconFileNameIdentifier("window_watch")]
                    public static Image WindowWatch(MiraToStandardResolutions standardResolution)
                    {
                        // The enum number is the size and NearestAvailableSize is the mode.
                        return AssemblyStreamHelper.GetGuiImage("window_watch", (int)standardResolution, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Wizard() resolves to GetGuiImage("wizard", 16, NearestAvailableSize).
                    /// </summary>
                    public static Image Wizard(int size = 16)
                    {
                        // Wizard(32) requests "wizard" at 32 pixels. Like the other size-only
                        // forms, it adds nothing beyond the fixed mode.
                        return AssemblyStreamHelper.GetGuiImage("wizard", size, MiraToScalingModes.NearestAvailableSize);
                    }


                    /// <summary>
                    /// Wizard(16) and Wizard(16, MiraToScalingModes.NearestAvailableSize) request
                    /// the same thing. Only calls that pass the mode arrive here.
                    /// </summary>
                    public static Image Wizard(int size , MiraToScalingModes scalingMode = MiraToScalingModes.NearestAvailableSize)
                    {
                        // The caller's size and mode pass through to GetGuiImage with "wizard".
                        return AssemblyStreamHelper.GetGuiImage("wizard", size, scalingMode);
                    }

                }
            }
        }
    }
}
