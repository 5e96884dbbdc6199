/*
 * Declares the session interface over vc_cli. It covers login by auth token or by CID and
 * password, presence changes, contacts and contact requests, and message handlers. Handlers can be
 * removed one at a time, by protocol, or all at once. Contact changes, session events and messages
 * reach callers through registered listeners and handlers, and contact edits report through
 * ContactRequestCallback.
 */
using System;
using System.Collections.Generic;
using vc_cli;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// セッションを扱うインターフェース。
    /// </summary>
    public interface ISession : IDisposable
    {
        void acceptContactRequest(string cid);
        void addContact(string cid, string name, Session.ContactRequestCallback addContactCallback);
        /// <summary>
        /// Each wider overload adds kana readings, and then sender names and kana, to the same
        /// request.
        /// </summary>
        void addContact(string cid, string name, string nameKana, Session.ContactRequestCallback addContactCallback);
        void addContact(string cid, string name, string nameKana, string senderName, string senderNameKana, Session.ContactRequestCallback addContactCallback);
        void addContactChangedListener(ContactChangedListener listener);
        void addMessageHandler(MessageHandler messageHandler);
        void addSessionListener(SessionListener listener);
        /// <summary>
        /// The status dictionary has the same string-to-string shape that
        /// IContact.getExtendedStatus returns.
        /// </summary>
        void changePresence(Session.PresenceStateType presence, Dictionary<string, string> status);
        void close();
        void deleteContact(string cid, Session.ContactRequestCallback deleteContactCallback);
        void editContact(string cid, string name, string nameKana, Session.ContactRequestCallback editContactCallback);
        /// <summary>
        /// Contacts come back as IContact wrappers rather than raw vc_cli contacts.
        /// </summary>
        IContact getContact(string cid);
        List<IContact> getContactList();
        List<IContact> getRequestedContactList();
        List<IContact> getRequestingContactList();
        Session.State getState();
        void getUserName(Session.GetUserNameCallback getUserNameCallback);
        void login(AuthToken authToken);
        void login(string cid, string password);
        void logout();
        void rejectContactRequest(string cid);
        void removeAllMessageHandlers();
        void removeContactChangedListener(ContactChangedListener listener);
        void removeMessageHandler(MessageHandler messageHandler);
        void removeMessageHandlersByProtocol(string protocol);
        void removeSessionListener(SessionListener listener);
        void sendMessage(string to, vc_cli.Message message);
        void setProxyConfiguration(HttpProxySetting setting);
        string getCid();
    }
}
