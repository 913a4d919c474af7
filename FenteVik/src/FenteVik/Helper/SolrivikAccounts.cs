/*
 * Holds the list of user accounts that is serialized to XML, and keeps track of which account is
 * the primary one. Lookups match accounts by server plus user name or email, case-insensitively,
 * and the TrySaml flag keeps SAML and non-SAML accounts apart. Add, remove and set-primary
 * operations each find their target through that lookup. Each then calls CheckPrimary, which makes
 * sure exactly one account is flagged primary whenever the list is not empty. SetAsPrimary also
 * drops secondaries that lack a server or user name. SecondarySolrivikUserAccounts gives null
 * rather than an empty array when there are no secondaries.
 */
using FenteVik.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace FenteVik.Helper
{
    [Serializable]
    public class SolrivikAccounts
    {

        public List<SolrivikUserAccount> SolrivikUserAccounts { get; set; }

        /// <summary>
        /// Provide a reference to the primary user account. 
        /// </summary>
        public SolrivikUserAccount PrimarySolrivikUserAccount
        {
            // Reading this property can change state. CheckPrimary first promotes or demotes
            // accounts as needed, so the getter returns null only when the list is null or empty.
            get {
                CheckPrimary();
                return GetPrimary();
            }
        }


        /// <summary>
        /// Provide a reference to all secondary user accounts.
        /// </summary>
        public SolrivikUserAccount[] SecondarySolrivikUserAccounts
        {
            get
            {
                SolrivikUserAccount[] result = null;
                if (SolrivikUserAccounts != null)
                {
                    var secondaries = SolrivikUserAccounts.FindAll((a) => !a.IsPrimary);

                    // When there are no secondaries the result stays null rather than an empty
                    // array, so callers must check for null.
                    if (secondaries != null && secondaries.Count > 0)
                    {
                        result = secondaries.ToArray();
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Written as an attribute on the root XML element rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public int Version = 1;


        /// <summary>
        /// A new instance always starts with an empty, non-null list.
        /// </summary>
        public SolrivikAccounts()
        {
            this.SolrivikUserAccounts = new List<SolrivikUserAccount>();
        }



        public void SetAsPrimary(string server, string userName, bool isSAMLAccount)
        {
            // The existence check uses the SAML flag, but the loop below compares only server and
            // user name, case-insensitively. If several accounts share that pair, each one is
            // flagged here, and CheckPrimary then keeps only the first in list order.
            if (SolrivikUserAccounts != null && FindSolrivikUserAccount(server, userName, isSAMLAccount) != null)
            {
                foreach (var userAccount in SolrivikUserAccounts)
                {
                    if (string.Equals(userAccount.Server, server, StringComparison.InvariantCultureIgnoreCase) && string.Equals(userAccount.UserName, userName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        userAccount.IsPrimary = true;
                    }
                    else
                    {
                        userAccount.IsPrimary = false;
                    }
                }

                CheckPrimary();
                // Runs after the primary has been switched, so the new primary is never removed
                // even when it is incomplete.
                ClearEmptySecondaries();
            }
        }


        /// <summary>
        /// Find credentials for a certain User Account.
        /// </summary>
        public SolrivikUserAccount[] FindSolrivikUserAccounts(string server, string userName, bool isSAMLAccount, string email = "")
        {
            List<SolrivikUserAccount> result = null;

            if (SolrivikUserAccounts != null)
            {
                // Accounts with a blank Server never match, even when the server argument is
                // blank.
                var accounts = SolrivikUserAccounts.FindAll((a) => !string.IsNullOrWhiteSpace(a.Server) && a.Server.Equals(server, StringComparison.InvariantCultureIgnoreCase));
                if (isSAMLAccount)
                {
                    // For SAML lookups an account matches by user name or by email; with neither
                    // given, every SAML account on the server matches.
                    result = accounts.FindAll((a) => a.TrySaml && ((string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(email)) || (!string.IsNullOrWhiteSpace(a.UserName) && a.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase)) || (!string.IsNullOrWhiteSpace(a.Email) && a.Email.Equals(email, StringComparison.InvariantCultureIgnoreCase))));
                }
                else if (accounts != null && accounts.Count > 0)
                {
                    // Non-SAML lookups have no match-all case. An account must match by user name
                    // or by email, and accounts flagged TrySaml are excluded.
                    result = accounts.FindAll((a) => !a.TrySaml && ((!string.IsNullOrWhiteSpace(a.UserName) && a.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase)) || (!string.IsNullOrWhiteSpace(a.Email) && a.Email.Equals(email, StringComparison.InvariantCultureIgnoreCase))));
                }
            }

            // Null when the list is null, or for a non-SAML lookup when no account has that
            // server. Otherwise the result is an array that may be empty.
            return result == null ? null : result.ToArray();
        }

        /// <summary>
        /// Find a user account that has the provider email. 
        /// </summary>
        public SolrivikUserAccount[] FindSolrivikUserAccounts(string email)
        {
            List<SolrivikUserAccount> result = null;

            if (SolrivikUserAccounts != null)
            {
                // A blank email returns every account rather than none.
                if (!string.IsNullOrWhiteSpace(email))
                {
                    result = SolrivikUserAccounts.FindAll((a) => !string.IsNullOrWhiteSpace(a.Email) && a.Email.Equals(email, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    result = this.SolrivikUserAccounts;
                }
            }

            return result == null ? null : result.ToArray();
        }

        /// <summary>
        /// Find credentials for a certain User Account.
        /// </summary>
        public SolrivikUserAccount FindSolrivikUserAccount(string server, string userName, bool isSAMLAccount, string email = "")
        {
            SolrivikUserAccount result = null;

            if (SolrivikUserAccounts != null)
            {
                // The first match in list order wins, so when duplicates exist the earliest entry
                // is returned.
                var foundAccounts = this.FindSolrivikUserAccounts(server, userName, isSAMLAccount, email);
                if (foundAccounts != null && foundAccounts.Length > 0)
                {
                    result = foundAccounts[0];
                }
            }

            return result;
        }
        /// <summary>
        /// Add a new UserAccount of update an existing. 
        /// </summary>
        public bool AddUpdateSolrivikUserAccount(SolrivikUserAccount userAccount)
        {
            var result = false;

            if (userAccount != null)
            {
                if (userAccount.TrySaml)
                {
                    // For SAML accounts the email is copied into UserName before the checks below.
                    // Such an account therefore needs a non-blank email to be stored, and it is
                    // later found under its email.
                    userAccount.UserName = userAccount.Email;
                }
               
                if (this.SolrivikUserAccounts != null && !string.IsNullOrWhiteSpace(userAccount.Server) && !string.IsNullOrWhiteSpace(userAccount.UserName))
                {
                    // The lookup uses server, user name and SAML flag but not email. A match is
                    // updated in place through CopyFrom, so other holders of that object see the
                    // new values and its list position, which decides primary order, stays the
                    // same.
                    var existingUserAccount = FindSolrivikUserAccount(userAccount.Server, userAccount.UserName, userAccount.TrySaml);
                    if (existingUserAccount != null)
                    {
                        existingUserAccount.CopyFrom(userAccount);
                    }
                    else
                    {
                        SolrivikUserAccounts.Add(userAccount);
                    }

                    // The first account added to an empty list becomes primary here.
                    CheckPrimary();
                    result = true;
                }
            }

            return result;
        }


        /// <summary>
        /// Remove a User Account
        /// </summary>
        public bool RemoveSolrivikUserAccount(string server, string userName, bool isSAMLAccount)
        {
            var result = false;

            if (this.SolrivikUserAccounts != null && !string.IsNullOrWhiteSpace(server) && !string.IsNullOrWhiteSpace(userName))
            {
                // Only the first match is removed. If the primary is removed, CheckPrimary
                // promotes whichever account is now first in the list.
                var existingUserAccount = FindSolrivikUserAccount(server, userName, isSAMLAccount);
                if (existingUserAccount != null)
                {
                    SolrivikUserAccounts.Remove(existingUserAccount);
                    CheckPrimary();
                    result = true;
                }
            }

            return result;
        }

        public SolrivikUserAccount GetTrackingUserAccount()
        {

            // Returns the first account with IsLoggedIn set, in list order, or null when none is
            // logged in.
            var loggedInAccounts = this.SolrivikUserAccounts.FindAll((a) => a.IsLoggedIn);

            if(loggedInAccounts.Count() > 0)
            {
                return loggedInAccounts.First();
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Keeps exactly one primary. With none flagged, the first account is promoted. With
        /// several flagged, all but the first in list order are cleared, so flags [false, true,
        /// true] become [false, true, false].
        /// </summary>
        private void CheckPrimary()
        {
            if (this.SolrivikUserAccounts != null)
            {
                var existingPrimary = SolrivikUserAccounts.FindAll(s => s.IsPrimary);
                if (existingPrimary == null || existingPrimary.Count == 0)
                {
                    // Set the first one as primary
                    SetPrimary();
                }
                else if (existingPrimary.Count > 1)
                {
                    // Unset the others
                    for (int i = 1; i < existingPrimary.Count; i++)
                    {
                        existingPrimary[i].IsPrimary = false;
                    }
                }
            }
        }

        private void ClearEmptySecondaries()
        {
            if (this.SolrivikUserAccounts != null)
            {
                // The matches are collected into a separate list before removal, because removing
                // items from a list while enumerating that same list throws.
                var incompleteSecondaries = SolrivikUserAccounts.FindAll(s => !s.IsPrimary && (string.IsNullOrWhiteSpace(s.Server) || string.IsNullOrWhiteSpace(s.UserName)));
                if (incompleteSecondaries != null && incompleteSecondaries.Count > 0)
                {
                    foreach (var incompleteSecondary in incompleteSecondaries)
                    {
                        SolrivikUserAccounts.Remove(incompleteSecondary);
                    }
                }
            }
        }


        /// <summary>
        /// Get the primary User Account credentials.
        /// </summary>
        /// <returns>SolrivikUserAccount</returns>
        private SolrivikUserAccount GetPrimary()
        {
            SolrivikUserAccount result = null;
            if (this.SolrivikUserAccounts != null && this.SolrivikUserAccounts.Count > 0)
            {
                // Find returns the first flagged account, or null if none is flagged.
                result = this.SolrivikUserAccounts.Find(a => a.IsPrimary);   
            }

            return result;
        }


        private void SetPrimary()
        {
            if (this.SolrivikUserAccounts != null && this.SolrivikUserAccounts.Count > 0)
            {
                // Does nothing on an empty list, so the primary stays null.
                this.SolrivikUserAccounts[0].IsPrimary = true;
            }
        }
    }
}
