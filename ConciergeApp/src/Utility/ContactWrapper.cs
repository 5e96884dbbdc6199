/*
 * Wraps a vc_cli contact as an IContact and adds the display data that the views bind to.
 * Identity, extended status and live presence come straight from the inner contact, while name,
 * role, skills and the presence label are copies held here. The constructor takes the name from
 * the contact, parses skills from the extended status and builds a presence label. The role stays
 * null until a caller sets it, and getAppType depends on it. setViewPropertiesAboutPresence
 * refreshes the cached label and state, which can otherwise lag behind getPresenceType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using log4net;
using ConciergeApp.Properties;
using vc_cli;

namespace ConciergeApp.Utility
{
    public class ContactWrapper : IContact, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ContactWrapper));
        private vc_cli.Contact innerContact;

        private string displayName;
        private string role;
        private List<ISkill> skills;

        /// <summary>
        /// Resource label for the cached presence, set in the constructor and again by
        /// setViewPropertiesAboutPresence.
        /// </summary>
        private string displayPresenceType;

        /// <summary>
        /// Cached state for display; the constructor leaves it at the enum's default value until
        /// setViewPropertiesAboutPresence runs.
        /// </summary>
        private vc_cli.Session.PresenceStateType getPresence;

        public ContactWrapper(vc_cli.Contact contact)
        {
            innerContact = contact;
            displayPresenceType = makePresenceType(contact.getPresenceType());
            // Skills are read once here; later changes to the extended status are not reflected
            // unless Skills is assigned.
            skills = getSkillList(contact.getExtendedStatus());
            displayName = contact.getName();
        }

        public void Dispose()
        {
            innerContact.Dispose();
        }

        public string getCid()
        {
            return innerContact.getCid();
        }

        public Dictionary<string, string> getExtendedStatus()
        {
            return innerContact.getExtendedStatus();
        }

        public string getJid()
        {
            return innerContact.getJid();
        }

        public vc_cli.Session.PresenceStateType getPresenceType()
        {
            return innerContact.getPresenceType();
        }

        public vc_cli.Contact.State getState()
        {
            return innerContact.getState();
        }

        public AppType getAppType()
        {
            // Compared after ToLower, so "Guest" and "GUEST" both give Guest; a null role or any
            // other value gives Unknown with a warning.
            if (role != null)
            {
                if (Role.ToLower().Equals("guest"))
                {
                    return AppType.Guest;
                }
                if (Role.ToLower().Equals("concierge"))
                {
                    return AppType.Concierge;
                }
            }
            if (log.IsWarnEnabled)
            {
                log.WarnFormat("App type of this contact is unknown. contactId={0}, role='{1}'", getCid(), Role);
            }
            return AppType.Unknown;
        }

        public void setViewPropertiesAboutPresence(vc_cli.Session.PresenceStateType presence)
        {
            DisplayPresenceType = makePresenceType(presence);
            GetPresence = presence;
        }

        public string DisplayContactId { get { return getCid(); } }
        public vc_cli.Session.PresenceStateType GetPresence
        {
            get { return getPresence; }
            set { getPresence = value; }
        }
        public string DisplayPresenceType {
            get { return displayPresenceType; } 
            set { displayPresenceType = value; } 
        }
        public string DisplayName 
        { 
            get { return displayName; }
            set { displayName = value; }
        }
        /// <summary>
        /// Joins the codes with commas, for example skills A and B give "A,B"; with no skills the
        /// result is an empty string.
        /// </summary>
        public string DisplaySkillWithComma { get { return string.Join(",", skills.Select(skill => skill.Code).ToArray()); } }
        /// <summary>
        /// Same codes as above, with a line break after each comma.
        /// </summary>
        public string DisplaySkillWithCommaAndLineBreak { get { return string.Join("," + Environment.NewLine, skills.Select(skill => skill.Code).ToArray()); } }
        public string Role
        {
            get { return role; }
            set { role = value; }
        }
        public List<ISkill> Skills
        {
            get { return skills; }
            set { skills = value; }
        }

        public bool hasSkill(string skillCode)
        {
            // Exact, case-sensitive match on codes.
            return skills.Select(skill => skill.Code).ToList().Contains(skillCode);
        }

        private string makePresenceType(vc_cli.Session.PresenceStateType presence)
        {
            switch(presence)
            {
                case vc_cli.Session.PresenceStateType.PRESENCE_AVAILABLE:
                    return Resources.LabelHomeWaiting;

                case vc_cli.Session.PresenceStateType.PRESENCE_CONFERENCING:
                    return Resources.LabelConferenceDoing;

                case vc_cli.Session.PresenceStateType.PRESENCE_OFFLINE:
                    return Resources.LabelHomeOffline;

                default:
                    // Any other state gives an empty label.
                    if (log.IsWarnEnabled)
                    {
                        log.WarnFormat("illegal presence = {0}", presence);
                    }
                    return "";
            }
        }

        private List<ISkill> getSkillList(Dictionary<string, string> extendedStatus)
        {
            List<ISkill> list = new List<ISkill>();
            // Without this key the contact has no skills.
            if (extendedStatus.ContainsKey("mip_ability"))
            {
                // Pieces are not trimmed: "A,,B" gives A and B, while "A, B" gives "A" and " B".
                foreach (string skillCode in extendedStatus["mip_ability"].Split(','))
                {
                    if (!String.IsNullOrEmpty(skillCode))
                    {
                        list.Add(new Skill(skillCode, skillCode));
                    }
                }
            }

            return list;
        }

    }
}
