/*
 * Keeps the contact list shown to the user in step with presence events from a vc_cli session,
 * restricted to contacts that appear in a cloud contact list. The constructor indexes the cloud
 * contacts by id and keeps the session contacts whose id appears there, copying in their cloud
 * name and role. It then derives one presence per skill of the logged-in contact before
 * subscribing to the session. After that, each presence event for a known contact replaces that
 * contact in contactList, rebuilds the filtered view on the UI dispatcher, recomputes the
 * per-skill presence and notifies this manager's own listeners. The view filter and the
 * available-only flag are plain fields, read on the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using log4net;
using RES.Models;
using vc_cli;
using ConciergeApp;
using Contact = RES.Models.Contact;

namespace ConciergeApp.Utility
{
    public class ContactManager : IContactManager, vc_cli.ContactChangedListener
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ContactManager));

        /// <summary>
        /// Keyed by udc_id; it decides which session contacts, and which presence events, this
        /// manager handles at all.
        /// </summary>
        private Dictionary<string, Contact> contactSetFromCloud = new Dictionary<string, Contact>();
        /// <summary>
        /// Holds the session contacts that matched a cloud id; entries are replaced in place on
        /// presence changes, so the order set at construction is kept.
        /// </summary>
        private List<IContact> contactList = new List<IContact>();

        private delegate void ContactEventHandler(object sender, IContact contact);
        /// <summary>
        /// Multicast delegate of subscribers; while it is null, presence events are dropped
        /// entirely, including the updates to contactList and presenceBySkill.
        /// </summary>
        private ContactEventHandler ContactPresenceChangeEventExecutor;

        /// <summary>
        /// Mutated in place by refreshViewContactList so that anything bound to this instance sees
        /// the changes; the public setter swaps the instance that later refreshes will clear and
        /// fill.
        /// </summary>
        protected ObservableCollection<IContact> viewContactList;
        /// <summary>
        /// Maps each skill code of the logged-in contact to one summarised presence; a new
        /// dictionary is built on every merge.
        /// </summary>
        private Dictionary<string, vc_cli.Session.PresenceStateType> presenceBySkill;

        private IContact selfContact;

        /// <summary>
        /// Read only when changeViewContactList runs; changing it does not rebuild the view by
        /// itself.
        /// </summary>
        private bool isShowOnlyAvailable;

        public enum ViewContactListType
        {
            History,
            Guest,
            ConciergeAvailable,
            ConciergeChat
        }

        private ViewContactListType viewContactListType;

        private readonly ISession session;

        public ContactManager(ISession session, string loginContactId, List<Contact> contactsFromCloud, List<string> selfSkillsFromCloud)
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Begin to Construct ContactManager");
            }

            this.session = session;
            
            // Must run before mergePresenceAndSkill, which only considers contacts already in
            // contactList.
            initializeContactList(contactsFromCloud);

            selfContact = this.session.getContact(loginContactId);
            // Skills must be in place before the merge below, which iterates selfContact.Skills.
            selfContact.Skills = getSelfSkillsFromCloud(selfSkillsFromCloud);

            mergePresenceAndSkill();

            // Caches each contact's presence label and state once, so the view has values before
            // any presence event arrives.
            ContactList.ForEach((contact) =>
            {
                contact.setViewPropertiesAboutPresence(contact.getPresenceType());
            });

            viewContactList = new ObservableCollection<IContact>();
            viewContactListType = ViewContactListType.History;

            isShowOnlyAvailable = false;

            // Registered last, so no event can reach the handler before the lists, selfContact and
            // presenceBySkill exist.
            this.session.addContactChangedListener(this);

            if (log.IsInfoEnabled)
            {
                log.InfoFormat("End to Construct ContactManager");
            }
        }

        public void addContactChangeListener(ContactManagerListener listener)
        {
            if (listener != null)
            {
                // A null listener is ignored; adding the same listener twice makes it run twice
                // per event.
                ContactPresenceChangeEventExecutor += new ContactEventHandler(listener.onContactPresenceChange);
            }
        }

        public void removeContactChangeListener(ContactManagerListener listener)
        {
            if (listener != null)
            {
                // Delegates compare by target and method, so this freshly built delegate removes
                // one earlier subscription of the same listener.
                ContactPresenceChangeEventExecutor -= new ContactEventHandler(listener.onContactPresenceChange);
            }

            // Runs for whichever listener is removed, so removing a single subscriber also
            // detaches this manager from the session, and no further presence events arrive for
            // any subscriber.
            session.removeContactChangedListener(this);
        }
        private void initializeContactList(List<Contact> contactsFromCloud)
        {
            if (contactsFromCloud != null)
            {
                // Entries with a blank udc_id are skipped, and a repeated id keeps the last entry;
                // a null name or role becomes an empty string, so the copies below never assign
                // null.
                foreach (Contact c in contactsFromCloud)
                {
                    string cid = c.udc_id;
                    if (!string.IsNullOrWhiteSpace(cid))
                    {
                        if (c.name == null) { c.name = ""; }
                        if (c.role == null) { c.role = ""; }
                        contactSetFromCloud[cid] = c;
                    }
                }
            }
            else if (log.IsWarnEnabled)
            {
                // With no cloud list the dictionary stays empty, so no session contact is kept
                // below and every later presence event is ignored.
                log.Warn("The contacts got from RES Cloud Contact API was null.");
            }

            // Only session contacts whose cid is in the cloud set are kept, each taking the cloud
            // name and role; the rest are left out of every view.
            foreach (IContact contact in session.getContactList())
            {
                string cId = contact.getCid();
                if (contactSetFromCloud.ContainsKey(cId))
                {
                    Contact conciergeContact = contactSetFromCloud[cId];
                    contact.DisplayName = conciergeContact.name;
                    contact.Role = conciergeContact.role;
                    contactList.Add(contact);
                }
            }
        }

        /// <summary>
        /// Finds the entry by cid, swaps in the new object and caches its presence on it; an
        /// unknown cid leaves the list unchanged.
        /// </summary>
        private void changeContactList(IContact presenceChangedContact)
        {
            for (int i = 0; i < ContactList.Count; i++)
            {
                if (contactList[i].getCid() == presenceChangedContact.getCid())
                {
                    contactList[i] = presenceChangedContact;
                    contactList[i].setViewPropertiesAboutPresence(presenceChangedContact.getPresenceType());
                    return;
                }
            }
        }

        public void changeViewContactList()
        {
            // The filters work on a copy of contactList, so the list itself is never reordered or
            // shortened here.
            ObservableCollection<IContact> newViewContactList = new ObservableCollection<IContact>(contactList);

            switch (viewContactListType)
            {
                case ViewContactListType.Guest:
                    List<IContact> guestList = null;
                    // With the flag set, only available guests pass; otherwise every guest passes.
                    // Contacts whose app type is Unknown appear in no view.
                    if (isShowOnlyAvailable)
                    {
                        guestList = newViewContactList.Where(contact => contact.getPresenceType() == vc_cli.Session.PresenceStateType.PRESENCE_AVAILABLE && contact.getAppType() == AppType.Guest).ToList();
                    }
                    else
                    {
                        guestList = newViewContactList.Where(contact => contact.getAppType() == AppType.Guest).ToList();
                    }
                    newViewContactList = new ObservableCollection<IContact>(guestList);
                    break;

                case ViewContactListType.ConciergeAvailable:
                    List<IContact> conciergeAvailableList = null;
                    if (isShowOnlyAvailable)
                    {
                        conciergeAvailableList = newViewContactList.Where(contact => contact.getPresenceType() == vc_cli.Session.PresenceStateType.PRESENCE_AVAILABLE && contact.getAppType() == AppType.Concierge).ToList();
                    }
                    else
                    {
                        conciergeAvailableList = newViewContactList.Where(contact => contact.getAppType() == AppType.Concierge).ToList();
                    }
                    newViewContactList = new ObservableCollection<IContact>(conciergeAvailableList);
                    break;

                case ViewContactListType.ConciergeChat:
                    List<IContact> conciergeChatList = null;
                    if (isShowOnlyAvailable)
                    {
                        // Unlike ConciergeAvailable, the flag here keeps concierges that are
                        // conferencing rather than available.
                        conciergeChatList = newViewContactList.Where(contact => contact.getPresenceType() == vc_cli.Session.PresenceStateType.PRESENCE_CONFERENCING && contact.getAppType() == AppType.Concierge).ToList();
                    }
                    else
                    {
                        conciergeChatList = newViewContactList.Where(contact => contact.getAppType() == AppType.Concierge).ToList();
                    }
                    newViewContactList = new ObservableCollection<IContact>(conciergeChatList);
                    break;

                case ViewContactListType.History:
                    // Returns before any dispatch, leaving viewContactList as it was.
                    return;

                default:
                    if (log.IsWarnEnabled)
                    {
                        log.WarnFormat("Illegal view contactlist type = {0}", this.viewContactListType);
                    }
                    return;
            }
            // A bound WPF ObservableCollection has to be changed on the dispatcher thread;
            // BeginInvoke returns at once, so the view updates after this method has returned and
            // reads viewContactListType again at that time.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                refreshViewContactList(newViewContactList);
            }));
        }

        public void updateIsShowOnlyAvailable(bool isShowOnlyAvailable)
        {
            // Takes effect only on the next changeViewContactList.
            this.isShowOnlyAvailable = isShowOnlyAvailable;
        }

        private void refreshViewContactList(ObservableCollection<IContact> newViewContactList)
        {
            List<IContact> originalOrderedList = null;
            switch (viewContactListType)
            {
                case ViewContactListType.Guest:
                case ViewContactListType.ConciergeAvailable:
                case ViewContactListType.ConciergeChat:
                    // Sorting descending and then inserting each item at index 0 leaves the view
                    // ascending: names C, A, B sort to C, B, A, and the inserts give [C], [B, C],
                    // [A, B, C].
                    originalOrderedList = newViewContactList.OrderByDescending(c => c.DisplayName).ToList();
                    break;

                default:
                    if (log.IsWarnEnabled)
                    {
                        log.WarnFormat("Illegal viewContactListType is assigned = {0}", this.viewContactListType);
                    }
                    // As in changeViewContactList, History leaves the view as it is.
                    return;
            }

            // Clearing and refilling keeps the same collection instance, so bindings to it stay
            // attached.
            viewContactList.Clear();

            foreach (IContact contact in originalOrderedList)
            {
                viewContactList.Insert(0, contact);
            }
        }

        private void mergePresenceAndSkill()
        {
            // Holders are found with Skills.Contains on the skill object, so matching depends on
            // ISkill equality, while the multi-holder case below matches by code through hasSkill.
            Dictionary<string, List<string>> contactIdListBySkillCode = new Dictionary<string, List<string>>();

            foreach (ISkill skill in selfContact.Skills)
            {
                List<string> contactIdList = contactList.Where((contact) => contact.Skills.Contains(skill)).Select(contact => contact.getCid()).ToList();
                // Add throws if selfContact.Skills holds the same code twice, since codes are the
                // keys.
                contactIdListBySkillCode.Add(skill.Code, contactIdList);
            }

            presenceBySkill = new Dictionary<string, vc_cli.Session.PresenceStateType>();

            foreach (var contactIdListBySkillCodeTuple in contactIdListBySkillCode)
            {
                int contactIdNum = contactIdListBySkillCodeTuple.Value.Count();
                string skillCode = contactIdListBySkillCodeTuple.Key;
                // No holder gives offline, one holder gives that holder's own presence whatever it
                // is, and two or more are ranked; for example, holders that are available and
                // offline yield available.
                if (contactIdNum == 0)
                {
                    presenceBySkill.Add(skillCode, vc_cli.Session.PresenceStateType.PRESENCE_OFFLINE);
                }
                else if (contactIdNum == 1)
                {
                    IContact contact = contactList.Find((c) => { return c.getCid() == contactIdListBySkillCodeTuple.Value[0]; });
                    // getPresenceType reads the live state from the contact, not the cached
                    // GetPresence.
                    presenceBySkill.Add(skillCode, contact.getPresenceType());
                }
                else if (contactIdNum >= 2)
                {
                    changePresenceBySkillWhetherPresenceSkill(skillCode);
                }
            }
        }

        /// <summary>
        /// Ranks the presences of the skill's holders: available above conferencing above offline;
        /// a single available holder yields available, otherwise a single conferencing one yields
        /// conferencing.
        /// </summary>
        private void changePresenceBySkillWhetherPresenceSkill(string skill)
        {
            // The query is lazy and runs again inside each Any below, reading live presence each
            // time.
            IEnumerable<vc_cli.Session.PresenceStateType> holderPresences = contactList.Where(contact => contact.hasSkill(skill)).Select(contact => contact.getPresenceType());

            if (holderPresences.Any(presence => presence == vc_cli.Session.PresenceStateType.PRESENCE_AVAILABLE))
            {
                presenceBySkill.Add(skill, vc_cli.Session.PresenceStateType.PRESENCE_AVAILABLE);
                return;
            }

            if (holderPresences.Any(presence => presence == vc_cli.Session.PresenceStateType.PRESENCE_CONFERENCING))
            {
                presenceBySkill.Add(skill, vc_cli.Session.PresenceStateType.PRESENCE_CONFERENCING);
                return;
            }

            // Reached when no holder is available or conferencing, including when every holder
            // reports some other state.
            presenceBySkill.Add(skill, vc_cli.Session.PresenceStateType.PRESENCE_OFFLINE);

        }

        public void updateViewContactListType(ViewContactListType viewContactListType)
        {
            // Only stored; the view changes on the next changeViewContactList.
            this.viewContactListType = viewContactListType;
        }

        public void onContactListChange(vc_cli.Contact contact, vc_cli.ContactChangedListener.Reason reason)
        {
            // Session list changes are only logged, so contactList keeps the membership fixed at
            // construction.
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("Ignored: ContactManager.onContactListChange(contactId: {0})", contact.getCid());
            }
        }

        public void onContactPresenceChange(vc_cli.Contact vcContact)
        {
            string contactId = vcContact.getCid();

            // Events for contacts outside the cloud set are dropped before any work.
            if(!contactSetFromCloud.ContainsKey(contactId))
            {
                return;
            }

            if (null != ContactPresenceChangeEventExecutor)
            {
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("ContactManager.onContactListChange(contactId: {0}, presenceType: {1})", vcContact.getCid(), vcContact.getPresenceType());
                }
                
                // A fresh wrapper is built from the event's contact, so its skills come from the
                // session, while its name and role are overwritten from the cloud entry just
                // below.
                IContact changedContact = new ContactWrapper(vcContact);

                changeContactList(changedContact);

                // The list now holds this same object, so setting the name and role after the swap
                // still reaches the entry in contactList.
                var cloudContact = contactSetFromCloud[changedContact.getCid()];
                changedContact.DisplayName = cloudContact.name;
                // Role must be set before changeViewContactList, which filters on getAppType;
                // without it the new wrapper would be Unknown and drop out of every view.
                changedContact.Role = cloudContact.role;

                changeViewContactList();

                // Recomputed after the swap, so the summary reflects the new presence and the new
                // wrapper's skills.
                mergePresenceAndSkill();

                // Subscribers run last, after contactList and presenceBySkill are updated; the
                // view refresh may still be pending on the dispatcher.
                ContactPresenceChangeEventExecutor(this, changedContact);
            }

        }

        private List<ISkill> getSelfSkillsFromCloud(List<string> selfSkillsFromCloud)
        {
            List<ISkill> list = new List<ISkill>();

            foreach (string skillCode in selfSkillsFromCloud)
            {
                // The cloud supplies codes only, so each code also serves as the skill's second
                // argument.
                list.Add(new Skill(skillCode, skillCode));
            }

            return list;
        }

        public Dictionary<string, Contact> ContactSetFromCloud 
        {
            get { return contactSetFromCloud; }
        }

        public bool IsSameGroup(string contactId)
        {
            // True when the id is a key of the cloud set; session state is not consulted.
            return ContactSetFromCloud.ContainsKey(contactId);
        }

        public List<IContact> ContactList 
        {
            get { return contactList; }
        }

        public ObservableCollection<IContact> ViewContactList
        {
            get { return viewContactList; }
            set { viewContactList = value; }
        }

        public Dictionary<string, vc_cli.Session.PresenceStateType> PresenceBySkill
        {
            get { return presenceBySkill; }
        }

        public IContact SelfContact
        {
            get { return selfContact; }
        }
    }
}
