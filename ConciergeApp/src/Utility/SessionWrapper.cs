using System;
using System.Collections.Generic;
using System.Linq;
using vc_cli;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// Delegates every call to the wrapped call-system session; contacts come back wrapped in
    /// ContactWrapper so the app sees them as IContact.
    /// </summary>
    public class SessionWrapper : ISession
    {
        /// <summary>
        /// Nothing is cached here, so state, cid and contacts are always read from the session at
        /// the time of each call.
        /// </summary>
        private Session innerSession;

        public SessionWrapper(Session session)
        {
            innerSession = session;
        }

        public void acceptContactRequest(string cid)
        {
            innerSession.acceptContactRequest(cid);
        }

        public void addContact(string cid, string name, Session.ContactRequestCallback addContactCallback)
        {
            innerSession.addContact(cid, name, addContactCallback);
        }

        public void addContact(string cid, string name, string nameKana, Session.ContactRequestCallback addContactCallback)
        {
            innerSession.addContact(cid, name, nameKana, addContactCallback);
        }

        public void addContact(string cid, string name, string nameKana, string senderName, string senderNameKana, Session.ContactRequestCallback addContactCallback)
        {
            innerSession.addContact(cid, name, nameKana, senderName, senderNameKana, addContactCallback);
        }

        public void addContactChangedListener(ContactChangedListener listener)
        {
            innerSession.addContactChangedListener(listener);
        }

        public void addMessageHandler(MessageHandler messageHandler)
        {
            innerSession.addMessageHandler(messageHandler);
        }

        public void addSessionListener(SessionListener listener)
        {
            innerSession.addSessionListener(listener);
        }

        public void changePresence(Session.PresenceStateType presence, Dictionary<string, string> status)
        {
            innerSession.changePresence(presence, status);
        }

        public void close()
        {
            innerSession.close();
        }

        public void deleteContact(string cid, Session.ContactRequestCallback deleteContactCallback)
        {
            innerSession.deleteContact(cid, deleteContactCallback);
        }

        /// <summary>
        /// Disposes the wrapped session, so this wrapper must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            innerSession.Dispose();
        }

        public void editContact(string cid, string name, string nameKana, Session.ContactRequestCallback editContactCallback)
        {
            innerSession.editContact(cid, name, nameKana, editContactCallback);
        }

        /// <summary>
        /// Null when the session knows no contact with this cid.
        /// </summary>
        public IContact getContact(string cid)
        {
            Contact contact = innerSession.getContact(cid);
            return contact == null ? null : new ContactWrapper(contact);
        }

        public List<IContact> getContactList()
        {
            // A snapshot of the contacts at the time of the call; later changes to the session's
            // list are not reflected in it.
            return wrap(innerSession.getContactList());
        }

        public List<IContact> getRequestedContactList()
        {
            return wrap(innerSession.getRequestedContactList());
        }

        public List<IContact> getRequestingContactList()
        {
            return wrap(innerSession.getRequestingContactList());
        }

        public Session.State getState()
        {
            return innerSession.getState();
        }

        public void getUserName(Session.GetUserNameCallback getUserNameCallback)
        {
            innerSession.getUserName(getUserNameCallback);
        }

        public void login(AuthToken authToken)
        {
            innerSession.login(authToken);
        }

        public void login(string cid, string password)
        {
            innerSession.login(cid, password);
        }

        public void logout()
        {
            innerSession.logout();
        }

        public void rejectContactRequest(string cid)
        {
            innerSession.rejectContactRequest(cid);
        }

        public void removeAllMessageHandlers()
        {
            innerSession.removeAllMessageHandlers();
        }

        public void removeContactChangedListener(ContactChangedListener listener)
        {
            innerSession.removeContactChangedListener(listener);
        }

        public void removeMessageHandler(MessageHandler messageHandler)
        {
            innerSession.removeMessageHandler(messageHandler);
        }

        public void removeMessageHandlersByProtocol(string protocol)
        {
            innerSession.removeMessageHandlersByProtocol(protocol);
        }

        public void removeSessionListener(SessionListener listener)
        {
            innerSession.removeSessionListener(listener);
        }

        public void sendMessage(string to, Message message)
        {
            innerSession.sendMessage(to, message);
        }

        public void setProxyConfiguration(HttpProxySetting setting)
        {
            innerSession.setProxyConfiguration(setting);
        }

        public string getCid()
        {
            return innerSession.getCid();
        }

        private static List<IContact> wrap(List<Contact> contacts)
        {
            // Builds a new list and new wrapper objects on each call, so changing the returned
            // list does not affect the session. A null list from the session throws
            // ArgumentNullException.
            return contacts.Select(c => (IContact)new ContactWrapper(c)).ToList();
        }
    }
}
