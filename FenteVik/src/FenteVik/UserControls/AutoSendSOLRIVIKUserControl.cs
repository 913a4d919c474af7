/*
 * Presents the auto-send settings page. The constructor pushes saved values into child controls,
 * the read-only properties read them back from those controls, and IsValid checks them. One
 * checkbox decides which part counts. When auto-send is checked, the conditions group is hidden,
 * reset to defaults and skipped by IsValid. When it is unchecked, the group is shown and
 * validated. The exclusion controls at the top are loaded and validated in both cases, and the
 * CheckedChanged handler keeps the group's visibility in step with the checkbox after
 * construction.
 */
using FenteVik.Helper;
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class AutoSendSOLRIVIKUserControl : SettingsBaseUserControl
    {
        /// <summary>
        /// Key this page registers through SetPanelKey in the constructor.
        /// </summary>
        public const string PANEL_KEY = "NodeSendWithSolrivik";

        /// <summary>
        /// Each public property below reads live from a child control or checkbox, so it reflects
        /// the user's current edits rather than the constructor arguments.
        /// </summary>
        public bool ExcludeSendWithSolrivikIfSpecificDomain
        {
            get
            {
                return this.ctrlExcludeDomains.ExcludeSendWithSolrivikIfSpecificDomain;
            }
        }

        public string ExcludedFileNamesRegEx
        {
            get
            {
                return this.ctrlExcludeFileNames.RegEx;
            }
        }

        public bool AutoSendWithSolrivik
        {
            get
            {
                return this.checkBoxAutoSendSolrivik.Checked;
            }
        }

        public bool AttachSettingsSetAuto
        {
            get
            {
                return this.ctrlAttachSettings.AttachSettingsSetAuto;
            }
        }

        public int AttachmentSize
        {
            get
            {
                return this.ctrlAttachSettings.AttachmentSize;
            }
        }

        public bool SendWithSolrivikIfSpecificDomain
        {
            get
            {
                return ctrlSpecificDomains.SendWithSolrivikIfSpecificDomain;
            }
        }

        public StringCollection ExcludedDomains
        {
            get
            {
                return ctrlExcludeDomains.SpecificDomains;
            }
        }

        public bool ExcludeOnlyIfAllRecipientsInDomain
        {
            get
            {
                return ctrlExcludeDomains.ExcludeOnlyIfAllRecipientsInDomain;
            }
        }

        public bool SuppressExcludedRecipientsWarning
        {
            get
            {
                return ctrlExcludeDomains.SuppressExcludedRecipientsWarning;
            }
        }

        public StringCollection SpecificDomains
        {
            get
            {
                return ctrlSpecificDomains.SpecificDomains;
            }
        }

        public string IncludedFileNamesRegEx
        {
            get
            {
                return ctrlIncludeFileNames.RegEx;
            }
        }

        public string IncludedSubjectRegEx
        {
            get
            {
                return ctrlIncludeSubject.RegEx;
            }
        }

        public bool IncludeHighImportance
        {
            get
            {
                return chkIncludeHighImportance.Checked;
            }
        }

        public bool AskForSolrivik
        {
            get
            {
                return chkBoxAskForSolrivik.Checked;
            }
        }

        public AutoSendSOLRIVIKUserControl(bool excludedDomainsEnabled, StringCollection excludedDomains, bool excludeOnlyIfAllRecipientsInDomain, bool suppressExcludedRecipientsWarning, string excludedFileNamesRegEx, bool autoSendWithSOLRIVIK, bool attachSizeEnabled, int minAttachSizeMB, bool specificDomainsEnabled, StringCollection domains, string includedFileNamesRegEx, string includeSubjectRegEx, bool includeHighImportance, bool askForSOLRIVIK)
        {
            // InitializeComponent must run first because it creates every child control assigned
            // below.
            InitializeComponent();
            this.ctrlExcludeDomains.ExcludeSendWithSolrivikIfSpecificDomain = excludedDomainsEnabled;
            this.ctrlExcludeDomains.SpecificDomains = excludedDomains;
            this.ctrlExcludeDomains.ExcludeOnlyIfAllRecipientsInDomain = excludeOnlyIfAllRecipientsInDomain;
            this.ctrlExcludeDomains.SuppressExcludedRecipientsWarning = suppressExcludedRecipientsWarning;
            // A null, empty or whitespace-only pattern turns RegExSpecified off and skips
            // assigning RegEx; for example "  " gives RegExSpecified false.
            this.ctrlExcludeFileNames.RegExSpecified = !String.IsNullOrWhiteSpace(excludedFileNamesRegEx);
            if (this.ctrlExcludeFileNames.RegExSpecified)
            {
                this.ctrlExcludeFileNames.RegEx = excludedFileNamesRegEx;
            }

            // Replaces the designer's fixed checkbox captions with SOLRIVIKStrings values.
            this.checkBoxAutoSendSolrivik.Text = SOLRIVIKStrings.SettingsForm_checkBoxAutoSendSolrivik;
            this.chkIncludeHighImportance.Text = SOLRIVIKStrings.SettingsForm_checkBoxIncludeHighImportance;
            this.chkBoxAskForSolrivik.Text = SOLRIVIKStrings.SettingsForm_checkBoxAskForSolrivik;
            this.SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeSendWithSolrivik);

            // Assigning Checked raises CheckedChanged only when the value differs from the
            // designer default of false, so the handler alone would not cover the unchecked case;
            // the explicit Hide and Show below set the group's visibility either way.
            this.checkBoxAutoSendSolrivik.Checked = autoSendWithSOLRIVIK;
            if (autoSendWithSOLRIVIK)
            {
                grpOptions.Hide();
                // With auto-send on, the passed condition arguments are not used: the defaults
                // clear both checkboxes, set the size to 0 and the domains to null, and turn off
                // both patterns.
                SetAdditionalOptions();
            }
            else
            {
                grpOptions.Show();
                SetAdditionalOptions(attachSizeEnabled, minAttachSizeMB, specificDomainsEnabled, domains,
                    includedFileNamesRegEx, includeSubjectRegEx, includeHighImportance, askForSOLRIVIK);
            }
        }
        /// <summary>
        /// Loads the conditions group, where every default means off or empty. Both patterns follow
        /// the same whitespace rule as the excluded file names; for example, an empty subject
        /// pattern leaves RegExSpecified false.
        /// </summary>
        private void SetAdditionalOptions(bool attachSizeEnabled = false, int minAttachSizeMB = 0, bool specificDomainsEnabled = false,
            StringCollection domains = null, string includedFileNamesRegEx = "", string includeSubjectRegEx = "",
            bool includeHighImportance = false, bool askForSOLRIVIK = false)
        {
            this.ctrlAttachSettings.AttachSettingsSetAuto = attachSizeEnabled;
            this.ctrlAttachSettings.AttachmentSize = minAttachSizeMB;
            this.ctrlSpecificDomains.SendWithSolrivikIfSpecificDomain = specificDomainsEnabled;
            this.ctrlSpecificDomains.SpecificDomains = domains;
            this.ctrlIncludeFileNames.RegExSpecified = !String.IsNullOrWhiteSpace(includedFileNamesRegEx);
            if (this.ctrlIncludeFileNames.RegExSpecified)
            {
                this.ctrlIncludeFileNames.RegEx = includedFileNamesRegEx;
            }

            this.ctrlIncludeSubject.RegExSpecified = !String.IsNullOrWhiteSpace(includeSubjectRegEx);
            if (this.ctrlIncludeSubject.RegExSpecified)
            {
                this.ctrlIncludeSubject.RegEx = includeSubjectRegEx;
            }

            this.chkIncludeHighImportance.Checked = includeHighImportance;
            this.chkBoxAskForSolrivik.Checked = askForSOLRIVIK;
        }

        /// <summary>
        /// Checks child controls in order and stops at the first failure. The two exclusion
        /// controls are always checked. Attach size, specific domains, included file names and
        /// subject are checked only when auto-send is unchecked, so hidden conditions are never
        /// validated.
        /// </summary>
        public override bool IsValid()
        {
            bool validated = true;
            validated = ctrlExcludeDomains.IsValid();
            if (validated)
            {
                validated = ctrlExcludeFileNames.IsValid();
            }
            if (validated && !this.checkBoxAutoSendSolrivik.Checked)
            {
                validated = ctrlAttachSettings.IsValid();
                if (validated)
                {
                    validated = ctrlSpecificDomains.IsValid();
                }
                if (validated)
                {
                    validated = ctrlIncludeFileNames.IsValid();
                }
                if (validated)
                {
                    validated = ctrlIncludeSubject.IsValid();
                }
            }
            return validated;
        }

        /// <summary>
        /// Changes only visibility; values already entered in the hidden controls stay in place and
        /// are read by the properties either way.
        /// </summary>
        private void checkBoxAutoSendSolrivik_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxAutoSendSolrivik.Checked)
            {
                grpOptions.Hide();
                return;
            }
            else
            {
                grpOptions.Show();
                return;
            }
        }
    }
}
