/*
 * Keeps a SignalMapperProfile's two metadata flag sets in step with checkboxes and paired radio
 * buttons. LoadProfile copies the flags into the controls while bLoading is set, and the two
 * CheckedChanged handlers write each user change back into the same profile object by setting or
 * clearing a single flag. LoadProfile must run before edits are stored, because the handlers do
 * nothing while no profile is held. UpdateControls only toggles Enabled and never touches the
 * profile.
 */
using System;
using System.Windows.Forms;
using cytaRio.Shared.Common.Profiles;

namespace cytaRio.QuadaRo.Profiles.SignalMapper
{
    public partial class SignalMapperProfileGeneralControl : UserControl
    {
        /// <summary>
        /// Profile being edited: the handlers change it in place, and ReloadProfile hands it back
        /// to LoadProfile.
        /// </summary>
        private SignalMapperProfile profile = null;
        /// <summary>
        /// True while LoadProfile assigns control states, so the CheckedChanged events raised by
        /// those assignments are not written back into the profile.
        /// </summary>
        bool bLoading = false;
        
        public SignalMapperProfileGeneralControl()
        {
            InitializeComponent();
        }

        public void ReloadProfile()
        {
            LoadProfile(profile);
        }

        public void LoadProfile(SignalMapperProfile profile)
        {
            this.profile = profile;
            bLoading = true;          

            // A null profile gives false for every flag through ?. and ??, so all boxes are
            // cleared and every panel falls to its source-signal button.
            ckUnitAllowOverride.Checked = profile?.AllowedMetaDataOverrides.HasFlag(MetaDataFlags.UnitFlag) ?? false;
            ckComm1AllowOverride.Checked = profile?.AllowedMetaDataOverrides.HasFlag(MetaDataFlags.Comm1Flag) ?? false;
            ckComm2AllowOverride.Checked = profile?.AllowedMetaDataOverrides.HasFlag(MetaDataFlags.Comm2Flag) ?? false;

            rbNameFromProfile.Checked = profile?.UseProfileMetaData.HasFlag(MetaDataFlags.NameFlag) ?? false;
            // Unchecking a radio button does not check its partner, so the partner is set
            // explicitly; with NameFlag absent, rbNameFromSrcSig ends up checked.
            rbNameFromSrcSig.Checked = !rbNameFromProfile.Checked;

            rbUnitFromProfile.Checked = profile?.UseProfileMetaData.HasFlag(MetaDataFlags.UnitFlag) ?? false;
            rbUnitFromSrcSig.Checked = !rbUnitFromProfile.Checked;

            rbComm1FromProfile.Checked = profile?.UseProfileMetaData.HasFlag(MetaDataFlags.Comm1Flag) ?? false;
            rbComm1FromSrcSig.Checked = !rbComm1FromProfile.Checked;

            rbComm2FromProfile.Checked = profile?.UseProfileMetaData.HasFlag(MetaDataFlags.Comm2Flag) ?? false;
            rbComm2FromSrcSig.Checked = !rbComm2FromProfile.Checked;

            bLoading = false;
        }

        public void UpdateControls(bool bEnable)
        {
            ckUnitAllowOverride.Enabled = bEnable;
            ckComm1AllowOverride.Enabled = bEnable;
            ckComm2AllowOverride.Enabled = bEnable;
            
            pnlNameSrc.Enabled = bEnable;
            pnlUnitSrc.Enabled = bEnable;
            pnlComm1Src.Enabled = bEnable;
            pnlComm2Src.Enabled = bEnable;
        }

        private void OnMetaDataAllowOverride_CheckedChanged(object sender, EventArgs e)
        {
            if (bLoading) return;
            if (profile == null) return;

            // If the sender matches none of the three boxes, flag stays 0 and the final |= or &=
            // ~0 leaves the flags unchanged.
            MetaDataFlags flag = 0;
            bool check = false;

            if (sender == ckUnitAllowOverride)
            {
                flag = MetaDataFlags.UnitFlag;
                check = ckUnitAllowOverride.Checked;
            }
            else if (sender == ckComm1AllowOverride)
            {
                flag = MetaDataFlags.Comm1Flag;
                check = ckComm1AllowOverride.Checked;
            }
            else if (sender == ckComm2AllowOverride)
            {
                flag = MetaDataFlags.Comm2Flag;
                check = ckComm2AllowOverride.Checked;
            }

            // Only the chosen bit changes; other bits in AllowedMetaDataOverrides keep their
            // values.
            if (check)
                profile.AllowedMetaDataOverrides |= flag;
            else
                profile.AllowedMetaDataOverrides &= ~flag;
        }

        private void OnMetaDataSource_CheckedChanged(object sender, EventArgs e)
        {
            if (bLoading) return;
            if (profile == null) return;

            MetaDataFlags flag = 0;
            bool check = false;

            // When the choice flips, both buttons of a pair raise CheckedChanged. Each call reads
            // the FromProfile button, so both calls write the same result.
            if (sender == rbNameFromProfile || sender == rbNameFromSrcSig)
            {
                flag = MetaDataFlags.NameFlag;
                check = rbNameFromProfile.Checked;
            }
            else if (sender == rbUnitFromProfile || sender == rbUnitFromSrcSig)
            {
                flag = MetaDataFlags.UnitFlag;
                check = rbUnitFromProfile.Checked;
            }
            else if (sender == rbComm1FromProfile || sender == rbComm1FromSrcSig)
            {
                flag = MetaDataFlags.Comm1Flag;
                check = rbComm1FromProfile.Checked;
            }
            else if (sender == rbComm2FromProfile || sender == rbComm2FromSrcSig)
            {
                flag = MetaDataFlags.Comm2Flag;
                check = rbComm2FromProfile.Checked;
            }

            // Choosing rbUnitFromProfile sets UnitFlag in UseProfileMetaData, and choosing
            // rbUnitFromSrcSig clears it.
            if (check)
                profile.UseProfileMetaData |= flag;
            else
                profile.UseProfileMetaData &= ~flag;
        }
    }
}
