using System;
using System.Collections.Generic;

namespace vc_cli
{
    /// <summary>
    /// <para>English:The session with the video-conference service: login, presence, contacts and messages.</para>
    /// <para>Japanese:ビデオ会議サービスとのセッション。ログイン、在席、コンタクト、メッセージ。</para>
    /// </summary>
    public partial class Session : IDisposable
    {
        /// <summary>
        /// <para>English:Presence. Names of both families that mean one presence share its value.</para>
        /// <para>Japanese:在席状態。</para>
        /// </summary>
        public enum PresenceStateType
        {
            /// <summary>
            /// Aliases share one value, e.g. BUSY == PresenceStateTypeInMeeting. A switch can list
            /// only one alias per value, and ToString may print any of them.
            /// </summary>
            PRESENCE_AVAILABLE = 0,
            AVAILABLE = PRESENCE_AVAILABLE,
            ACTIVE = PRESENCE_AVAILABLE,
            ON_LINE = PRESENCE_AVAILABLE,
            PRESENCE_CONFERENCING = 1,
            BUSY = PRESENCE_CONFERENCING,
            PresenceStateTypeInMeeting = PRESENCE_CONFERENCING,
            PRESENCE_OFFLINE = 2,
            OFFLINE = PRESENCE_OFFLINE,
            AWAY = 3,
        }

        /// <summary>
        /// <para>English:Login state of the session.</para>
        /// <para>Japanese:セッションのログイン状態。</para>
        /// </summary>
        public enum State
        {
            /// <summary>
            /// getState casts the native state straight to these values 0, 1 and 2, so their order
            /// must not change.
            /// </summary>
            LOGGED_OUT,
            LOGGING_IN,
            LOGGED_IN,
        }

        /// <summary>
        /// <para>English:Result of a contact request (add, edit, delete).</para>
        /// <para>Japanese:コンタクト要求の結果。</para>
        /// </summary>
        public interface ContactRequestCallback
        {
            void onContactRequestSuccess(string cid);

            void onContactRequestFail(SessionException exception);
        }

        /// <summary>
        /// <para>English:Result of getUserName.</para>
        /// <para>Japanese:getUserNameの結果。</para>
        /// </summary>
        public interface GetUserNameCallback
        {
            void onGetUserNameSuccess(string userName);

            void onGetUserNameFail(SessionException exception);
        }

        unsafe internal vc.Session* m_vcSession;
        /// <summary>
        /// Native listener per managed listener; each one is detached and deleted on removal.
        /// </summary>
        Dictionary<SessionListener, IntPtr> m_sessionListenerMap = new Dictionary<SessionListener, IntPtr>();
        Dictionary<ContactChangedListener, IntPtr> m_contactChangedListenerMap = new Dictionary<ContactChangedListener, IntPtr>();
        Dictionary<MessageHandler, MessageHandlerLink> m_messageHandlerLinkMap = new Dictionary<MessageHandler, MessageHandlerLink>();

        public unsafe Session()
        {
            m_vcSession = vc.Session.create();
        }

        public unsafe void login(AuthToken authToken)
        {
            // A null access token is sent as an empty string.
            fixed (char* token = authToken.getAccessToken() ?? "")
            {
                vc.Session.login(m_vcSession, token);
            }
        }

        public unsafe void login(string cid, string password)
        {
            fixed (char* c = cid ?? "")
            fixed (char* p = password ?? "")
            {
                vc.Session.login(m_vcSession, c, p);
            }
        }

        public unsafe void logout()
        {
            vc.Session.logout(m_vcSession);
        }

        public unsafe State getState()
        {
            return (State)vc.Session.getState(m_vcSession);
        }

        /// <summary>
        /// Throws SessionException when the session is not logged in.
        /// </summary>
        public unsafe string getCid()
        {
            vc.VCException ex;
            char* cid = vc.Session.getCid(m_vcSession, &ex);
            // A null pointer signals failure, and only then is ex read. Otherwise the text is
            // copied up to its terminating NUL.
            if (cid == null) throw Module1.ToSessionException(&ex);
            return new string(cid);
        }

        public unsafe void setProxyConfiguration(HttpProxySetting setting)
        {
            fixed (char* host = setting.getHost() ?? "")
            fixed (char* user = setting.getUsername() ?? "")
            fixed (char* pass = setting.getPassword() ?? "")
            {
                vc.Session.setProxyConfiguration(m_vcSession, host, setting.getPort(), setting.isEnabled(), user, pass, setting.isAuthenticationEnabled());
            }
        }

        public unsafe void changePresence(PresenceStateType presence, Dictionary<string, string> status)
        {
            // A null status sends zero pairs.
            Dictionary<string, string> s = status ?? new Dictionary<string, string>();
            // Keys and Values of an unmodified Dictionary enumerate in the same order, so keys[i]
            // pairs with values[i].
            char** keys = Module1.AllocStrings(s.Keys);
            char** values = Module1.AllocStrings(s.Values);
            try
            {
                vc.VCException ex;
                if (!vc.Session.changePresence(m_vcSession, (int)presence, keys, values, s.Count, &ex))
                    throw Module1.ToSessionException(&ex);
            }
            finally
            {
                // Both arrays are freed with the count they were allocated with, also when the
                // native call fails and the exception propagates.
                Module1.FreeStrings(keys, s.Count);
                Module1.FreeStrings(values, s.Count);
            }
        }

        public unsafe void sendMessage(string to, Message message)
        {
            fixed (char* pTo = to ?? "")
            fixed (char* pProtocol = message.getProtocol() ?? "")
            fixed (char* pBody = (message.getBody() ?? new JSONObject()).ToString())
            {
                vc.VCException ex;
                if (!vc.Session.sendMessage(m_vcSession, pTo, pProtocol, pBody, &ex))
                    throw Module1.ToSessionException(&ex);
            }
        }

        /// <summary>
        /// The own contact or one of the contact list; null for any other cid.
        /// </summary>
        public unsafe Contact getContact(string cid)
        {
            fixed (char* pCid = cid ?? "")
            {
                vc.Contact* contact = vc.Session.getContact(m_vcSession, pCid);
                if (contact == null) return null;
                try
                {
                    return Module1.ToContact(contact);
                }
                finally
                {
                    // The native contact is released once conversion returns or throws, so it is
                    // never held past this call.
                    vc.Contact.release(contact);
                }
            }
        }

        public List<Contact> getContactList() => getContacts(vc.Session.ContactListType.CONTACTS);

        /// <summary>
        /// Contacts that asked to be added and wait for this user's answer.
        /// </summary>
        public List<Contact> getRequestedContactList() => getContacts(vc.Session.ContactListType.REQUESTED);

        /// <summary>
        /// Contacts this user asked to add that have not answered yet.
        /// </summary>
        public List<Contact> getRequestingContactList() => getContacts(vc.Session.ContactListType.REQUESTING);

        private unsafe List<Contact> getContacts(vc.Session.ContactListType type)
        {
            int count;
            vc.Contact** list = vc.Session.getContactList(m_vcSession, type, &count);
            try
            {
                return Module1.ToContactList(list, count);
            }
            finally
            {
                // The list is released with the count it was returned with, even when conversion
                // throws.
                vc.Contact.releaseList(list, count);
            }
        }

        public void addContact(string cid, string name, ContactRequestCallback addContactCallback)
        {
            addContact(cid, name, "", "", "", addContactCallback);
        }

        public void addContact(string cid, string name, string nameKana, ContactRequestCallback addContactCallback)
        {
            addContact(cid, name, nameKana, "", "", addContactCallback);
        }

        public unsafe void addContact(string cid, string name, string nameKana, string senderName, string senderNameKana, ContactRequestCallback addContactCallback)
        {
            // The native callback lives only for this method: it is deleted in finally once
            // addContact returns or throws.
            SessionContactRequestCallback* cb = Module1.vcc_createContactRequestCallback(addContactCallback);
            try
            {
                fixed (char* c = cid ?? "") fixed (char* n = name ?? "") fixed (char* k = nameKana ?? "")
                fixed (char* sn = senderName ?? "") fixed (char* sk = senderNameKana ?? "")
                {
                    vc.Session.addContact(m_vcSession, c, n, k, sn, sk, cb);
                }
            }
            finally
            {
                Module1.DeleteContactRequestCallback(cb, 1);
            }
        }

        public unsafe void editContact(string cid, string name, string nameKana, ContactRequestCallback editContactCallback)
        {
            // The callback has the same lifetime as in addContact.
            SessionContactRequestCallback* cb = Module1.vcc_createContactRequestCallback(editContactCallback);
            try
            {
                fixed (char* c = cid ?? "") fixed (char* n = name ?? "") fixed (char* k = nameKana ?? "")
                {
                    vc.Session.editContact(m_vcSession, c, n, k, cb);
                }
            }
            finally
            {
                Module1.DeleteContactRequestCallback(cb, 1);
            }
        }

        public unsafe void deleteContact(string cid, ContactRequestCallback deleteContactCallback)
        {
            // The callback has the same lifetime as in addContact.
            SessionContactRequestCallback* cb = Module1.vcc_createContactRequestCallback(deleteContactCallback);
            try
            {
                fixed (char* c = cid ?? "")
                {
                    vc.Session.deleteContact(m_vcSession, c, cb);
                }
            }
            finally
            {
                Module1.DeleteContactRequestCallback(cb, 1);
            }
        }

        public unsafe void acceptContactRequest(string cid)
        {
            fixed (char* c = cid ?? "")
            {
                vc.VCException ex;
                if (!vc.Session.answerContactRequest(m_vcSession, c, true, &ex)) throw Module1.ToSessionException(&ex);
            }
        }

        public unsafe void rejectContactRequest(string cid)
        {
            fixed (char* c = cid ?? "")
            {
                vc.VCException ex;
                if (!vc.Session.answerContactRequest(m_vcSession, c, false, &ex)) throw Module1.ToSessionException(&ex);
            }
        }

        public unsafe void getUserName(GetUserNameCallback getUserNameCallback)
        {
            // The callback has the same lifetime as in addContact.
            SessionGetUserNameCallback* cb = Module1.vcc_createUserNameCallback(getUserNameCallback);
            try
            {
                vc.Session.getUserName(m_vcSession, cb);
            }
            finally
            {
                Module1.DeleteUserNameCallback(cb, 1);
            }
        }

        public unsafe void addSessionListener(SessionListener listener)
        {
            // A listener already added is ignored, so it is never registered twice.
            if (m_sessionListenerMap.ContainsKey(listener)) return;
            VCSessionListener* native = Module1.vcc_createSessionListener(listener);
            // The pointer is stored as IntPtr because a pointer type cannot be a generic type
            // argument.
            m_sessionListenerMap.Add(listener, (IntPtr)native);
            vc.Session.addSessionListener(m_vcSession, native);
        }

        public unsafe void removeSessionListener(SessionListener listener)
        {
            IntPtr native;
            if (!m_sessionListenerMap.TryGetValue(listener, out native)) return;
            m_sessionListenerMap.Remove(listener);
            // The listener is detached from the session before it is deleted, so the session never
            // holds a deleted listener.
            vc.Session.removeSessionListener(m_vcSession, (VCSessionListener*)native);
            Module1.DeleteSessionListener((VCSessionListener*)native, 1);
        }

        public unsafe void addContactChangedListener(ContactChangedListener listener)
        {
            if (m_contactChangedListenerMap.ContainsKey(listener)) return;
            VCContactChangedListener* native = Module1.vcc_createContactChangedListener(listener);
            m_contactChangedListenerMap.Add(listener, (IntPtr)native);
            vc.Session.addContactChangedListener(m_vcSession, native);
        }

        public unsafe void removeContactChangedListener(ContactChangedListener listener)
        {
            IntPtr native;
            if (!m_contactChangedListenerMap.TryGetValue(listener, out native)) return;
            m_contactChangedListenerMap.Remove(listener);
            // As in removeSessionListener, detaching comes before deleting.
            vc.Session.removeContactChangedListener(m_vcSession, (VCContactChangedListener*)native);
            Module1.DeleteContactChangedListener((VCContactChangedListener*)native, 1);
        }

        /// <summary>
        /// The handler receives the messages whose protocol equals its getProtocol().
        /// </summary>
        public unsafe void addMessageHandler(MessageHandler messageHandler)
        {
            if (m_messageHandlerLinkMap.ContainsKey(messageHandler)) return;
            MessageHandlerLink link = new MessageHandlerLink();
            link.m_VCMessageHandler = Module1.vcc_createMessageHandler(messageHandler);
            m_messageHandlerLinkMap.Add(messageHandler, link);
            // The protocol is read once, here. A handler whose getProtocol later changes stays
            // registered under the old one, and a null protocol is registered as an empty string.
            fixed (char* protocol = messageHandler.getProtocol() ?? "")
            {
                vc.Session.addMessageHandler(m_vcSession, link.m_VCMessageHandler, protocol);
            }
        }

        public void removeMessageHandler(MessageHandler messageHandler)
        {
            MessageHandlerLink link;
            if (!m_messageHandlerLinkMap.TryGetValue(messageHandler, out link)) return;
            m_messageHandlerLinkMap.Remove(messageHandler);
            link.Dispose();
        }

        public void removeMessageHandlersByProtocol(string protocol)
        {
            // Keys are copied first because removeMessageHandler removes from the dictionary, and
            // enumerating it directly would then throw. The comparison uses getProtocol() as it is
            // now, so a null argument matches only handlers that return null.
            foreach (MessageHandler handler in new List<MessageHandler>(m_messageHandlerLinkMap.Keys))
            {
                if (handler.getProtocol() == protocol) removeMessageHandler(handler);
            }
        }

        public void removeAllMessageHandlers()
        {
            // The keys are copied for the same reason as in removeMessageHandlersByProtocol.
            foreach (MessageHandler handler in new List<MessageHandler>(m_messageHandlerLinkMap.Keys))
            {
                removeMessageHandler(handler);
            }
        }

        /// <summary>
        /// Removes every listener and handler and ends the native session; the session is unusable afterwards.
        /// </summary>
        public void close()
        {
            Dispose();
        }

        #region IDisposable_pattern
        unsafe private void ReleaseUnmanagedResources()
        {
            // Listeners and handlers are removed while m_vcSession is still valid, since their
            // removal uses it; destroy comes last.
            foreach (SessionListener listener in new List<SessionListener>(m_sessionListenerMap.Keys)) removeSessionListener(listener);
            foreach (ContactChangedListener listener in new List<ContactChangedListener>(m_contactChangedListenerMap.Keys)) removeContactChangedListener(listener);
            removeAllMessageHandlers();
            vc.Session* temp = m_vcSession;
            // After the first call m_vcSession is null and the maps are empty, so a second Dispose
            // or close does nothing further.
            if (null != temp)
            {
                vc.Session.destroy(temp);
                m_vcSession = null;
            }
        }

        /// <summary>
        /// disposing is not used; the same release runs either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
