// Stand-in for the native video-conference SDK (namespace vc): session, contacts, conference
// engine, recorder and the service clients, answering each call as the service does for this
// client and calling the vc_cli glue (Module1) back like the native side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace vc
{
    /// <summary>
    /// Native exception: the text at +0, the error code at +520.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 524)]
    public unsafe struct VCException { [FieldOffset(0)] public fixed char message[260]; [FieldOffset(520)] public int code; }

    [StructLayout(LayoutKind.Explicit, Size = 524)]
    public unsafe struct RecorderException { [FieldOffset(0)] public fixed char message[260]; [FieldOffset(520)] public int code; }

    /// <summary>
    /// A contact as the native side hands it over; released by its receiver's caller.
    /// </summary>
    public unsafe struct Contact
    {
        public char* cid;
        public char* jid;
        public char* name;
        public char* nameKana;
        public int presence;
        public int state;
        public int statusCount;
        public char** statusKeys;
        public char** statusValues;

        internal static void release(Contact* self)
        {
            if (self == null) return;
            Marshal.FreeHGlobal((IntPtr)self->cid);
            Marshal.FreeHGlobal((IntPtr)self->jid);
            Marshal.FreeHGlobal((IntPtr)self->name);
            Marshal.FreeHGlobal((IntPtr)self->nameKana);
            for (int i = 0; i < self->statusCount; i++)
            {
                Marshal.FreeHGlobal((IntPtr)self->statusKeys[i]);
                Marshal.FreeHGlobal((IntPtr)self->statusValues[i]);
            }
            Marshal.FreeHGlobal((IntPtr)self->statusKeys);
            Marshal.FreeHGlobal((IntPtr)self->statusValues);
            Marshal.FreeHGlobal((IntPtr)self);
        }

        internal static void releaseList(Contact** list, int count)
        {
            for (int i = 0; i < count; i++) release(list[i]);
            Marshal.FreeHGlobal((IntPtr)list);
        }

        internal static Contact** list(List<IntPtr> contacts)
        {
            Contact** array = (Contact**)Marshal.AllocHGlobal(IntPtr.Size * (contacts.Count + 1));
            for (int i = 0; i < contacts.Count; i++) array[i] = (Contact*)contacts[i];
            return array;
        }
    }

    /// <summary>
    /// The service clients share one release.
    /// </summary>
    public struct Client
    {
        internal static unsafe void destroy(void* self) => Service.free(self);
    }
    public struct AuthorizationClient { }
    public struct InformationURIClient { }
    public struct StatusLogURIClient { }
    public struct StaticAnalysisGenericClient { }
    public struct QuestionnaireClient
    {
        [StructLayout(LayoutKind.Explicit, Size = 524)]
        public unsafe struct QuestionnaireClientException { [FieldOffset(0)] public fixed char message[260]; [FieldOffset(520)] public int code; }
        public enum QuestionnaireError { }
    }

    /// <summary>
    /// Reads the named files and reports each one sent for the user of its token; the service
    /// in this process keeps nothing of them.
    /// </summary>
    public struct LogUploadClient
    {
        private class State { internal string token; }

        internal static unsafe LogUploadClient* create(char* token, char* proxyHost, int proxyPort, bool proxyEnabled)
        {
            return (LogUploadClient*)Service.alloc(new State { token = new string(token) });
        }

        internal static unsafe void upload(LogUploadClient* self, char** paths, int count, LogUploadClientCallback* callback)
        {
            VCException ex;
            if (Service.get<State>(self).token.Length == 0)
            {
                Service.fill(&ex, (int)vc_cli.LogUploadClient.LogUploadError.INVALID_TOKEN, "the service refused the token");
                vc_cli.Module1.OnLogUploadError(callback, &ex);
                return;
            }
            List<int> sizes = new List<int>();
            int total = 0;
            for (int i = 0; i < count; i++)
            {
                string path = new string(paths[i]);
                if (!File.Exists(path))
                {
                    Service.fill(&ex, (int)vc_cli.LogUploadClient.LogUploadError.UPLOAD_FAILED, "no such file: " + path);
                    vc_cli.Module1.OnLogUploadError(callback, &ex);
                    return;
                }
                sizes.Add(File.ReadAllBytes(path).Length);
                total += sizes[i];
            }
            int sent = 0;
            foreach (int size in sizes)
            {
                sent += size;
                vc_cli.Module1.OnLogUploadProgress(callback, sent, total);
            }
            vc_cli.Module1.OnLogUploadFinished(callback);
        }
    }

    public struct Session
    {
        public enum ContactListType { CONTACTS, REQUESTED, REQUESTING }

        internal static unsafe Session* create()
        {
            SessionState s = new SessionState();
            Service.sessions.Add(s);
            return (Session*)Service.alloc(s);
        }

        internal static unsafe void destroy(Session* self)
        {
            SessionState s = Service.get<SessionState>(self);
            leaveAccount(s);
            foreach (IntPtr p in s.strings) Marshal.FreeHGlobal(p);
            Service.sessions.Remove(s);
            Service.free(self);
        }

        private static unsafe char* keep(SessionState s, string text)
        {
            IntPtr p = Marshal.StringToHGlobalUni(text);
            s.strings.Add(p);
            return (char*)p;
        }

        private static unsafe bool loggedIn(SessionState s, VCException* ex)
        {
            if (s.state == (int)vc_cli.Session.State.LOGGED_IN) return true;
            Service.fill(ex, (int)vc_cli.SessionException.SessionError.INTERNAL_ERROR, "not logged in");
            return false;
        }

        private static unsafe bool result(string error, VCException* ex)
        {
            if (error != null) Service.fill(ex, (int)vc_cli.SessionException.SessionError.INTERNAL_ERROR, error);
            return error == null;
        }

        internal static unsafe void login(Session* self, char* token)
        {
            string t = new string(token);
            enter(Service.get<SessionState>(self), t, t.Length > 0);
        }

        internal static unsafe void login(Session* self, char* cid, char* password)
        {
            enter(Service.get<SessionState>(self), new string(cid), new string(cid).Length > 0 && new string(password).Length > 0);
        }

        /// <summary>
        /// A newer login of the same cid ends the older sessions with SESSION_ERROR_EXCLUSIVE.
        /// </summary>
        private static unsafe void enter(SessionState s, string cid, bool accepted)
        {
            if (!accepted)
            {
                error(s, vc_cli.SessionException.SessionError.INTERNAL_ERROR, "the service refused the login");
                return;
            }
            leaveAccount(s);
            s.state = (int)vc_cli.Session.State.LOGGING_IN;
            s.account = Service.account(cid, true);
            foreach (SessionState other in new List<SessionState>(s.account.sessions))
            {
                s.account.sessions.Remove(other);
                other.account = null;
                other.state = (int)vc_cli.Session.State.LOGGED_OUT;
                error(other, vc_cli.SessionException.SessionError.SESSION_ERROR_EXCLUSIVE, "logged in from another place");
            }
            s.account.sessions.Add(s);
            Service.each(s.listeners, l => vc_cli.Module1.OnAuthSuccess((VCSessionListener*)l));
            s.state = (int)vc_cli.Session.State.LOGGED_IN;
            Service.each(s.listeners, l => vc_cli.Module1.OnLogin((VCSessionListener*)l));
        }

        private static unsafe void error(SessionState s, vc_cli.SessionException.SessionError code, string message)
        {
            VCException* ex = (VCException*)Marshal.AllocHGlobal(sizeof(VCException));
            Service.fill(ex, (int)code, message);
            Service.each(s.listeners, l => vc_cli.Module1.OnError((VCSessionListener*)l, ex));
            Marshal.FreeHGlobal((IntPtr)ex);
        }

        /// <summary>
        /// The last session of an account going away leaves it offline.
        /// </summary>
        private static void leaveAccount(SessionState s)
        {
            if (s.account == null) return;
            s.account.sessions.Remove(s);
            if (s.account.sessions.Count == 0 && s.account.presence != (int)vc_cli.Session.PresenceStateType.OFFLINE)
                Service.changePresence(s.account, (int)vc_cli.Session.PresenceStateType.OFFLINE, s.account.status);
            s.account = null;
            s.state = (int)vc_cli.Session.State.LOGGED_OUT;
        }

        internal static unsafe void logout(Session* self)
        {
            SessionState s = Service.get<SessionState>(self);
            leaveAccount(s);
            fixed (char* message = "")
            {
                char* m = message;
                Service.each(s.listeners, l => vc_cli.Module1.OnLogout((VCSessionListener*)l, m));
            }
        }

        internal static unsafe int getState(Session* self) => Service.get<SessionState>(self).state;

        internal static unsafe char* getCid(Session* self, VCException* ex)
        {
            SessionState s = Service.get<SessionState>(self);
            return loggedIn(s, ex) ? keep(s, s.account.cid) : null;
        }

        /// <summary>
        /// The service is in this process, so no connection goes through the proxy.
        /// </summary>
        internal static unsafe void setProxyConfiguration(Session* self, char* host, int port, bool enabled, char* user, char* password, bool authenticationEnabled) { }

        internal static unsafe bool changePresence(Session* self, int presence, char** keys, char** values, int count, VCException* ex)
        {
            SessionState s = Service.get<SessionState>(self);
            if (!loggedIn(s, ex)) return false;
            Dictionary<string, string> status = new Dictionary<string, string>();
            for (int i = 0; i < count; i++) status[new string(keys[i])] = new string(values[i]);
            Service.changePresence(s.account, presence, status);
            return true;
        }

        internal static unsafe bool sendMessage(Session* self, char* to, char* protocol, char* body, VCException* ex)
        {
            SessionState s = Service.get<SessionState>(self);
            return loggedIn(s, ex) && result(Service.deliver(s.account, new string(to), new string(protocol), new string(body)), ex);
        }

        internal static unsafe Contact* getContact(Session* self, char* cid)
        {
            SessionState s = Service.get<SessionState>(self);
            string c = new string(cid);
            if (s.account == null || (c != s.account.cid && !s.account.contacts.ContainsKey(c))) return null;
            return Service.contact(s.account, Service.account(c, false));
        }

        internal static unsafe Contact** getContactList(Session* self, ContactListType type, int* count)
        {
            SessionState s = Service.get<SessionState>(self);
            int wanted = type == ContactListType.CONTACTS ? (int)vc_cli.Contact.State.BOTH : type == ContactListType.REQUESTED ? (int)vc_cli.Contact.State.TO : (int)vc_cli.Contact.State.SUBSCRIBING;
            List<IntPtr> contacts = new List<IntPtr>();
            if (s.account != null)
            {
                foreach (KeyValuePair<string, KeyValuePair<string[], int>> e in s.account.contacts)
                {
                    if (e.Value.Value == wanted) contacts.Add((IntPtr)Service.contact(s.account, Service.account(e.Key, false)));
                }
            }
            *count = contacts.Count;
            return Contact.list(contacts);
        }

        private static unsafe void answer(SessionState s, string cid, string error, SessionContactRequestCallback* callback)
        {
            VCException ex;
            if (error == null)
            {
                fixed (char* c = cid) vc_cli.Module1.OnContactRequestSuccess(callback, c);
                return;
            }
            Service.fill(&ex, (int)vc_cli.SessionException.SessionError.INTERNAL_ERROR, error);
            vc_cli.Module1.OnContactRequestFail(callback, &ex);
        }

        internal static unsafe void addContact(Session* self, char* cid, char* name, char* nameKana, char* senderName, char* senderNameKana, SessionContactRequestCallback* callback)
        {
            SessionState s = Service.get<SessionState>(self);
            string c = new string(cid), sender = new string(senderName);
            answer(s, c, s.account == null ? "not logged in" : Service.requestContact(s.account, c, new string(name), new string(nameKana), sender.Length > 0 ? sender : s.account.name, new string(senderNameKana)), callback);
        }

        internal static unsafe void editContact(Session* self, char* cid, char* name, char* nameKana, SessionContactRequestCallback* callback)
        {
            SessionState s = Service.get<SessionState>(self);
            string c = new string(cid);
            KeyValuePair<string[], int> entry;
            bool listed = s.account != null && s.account.contacts.TryGetValue(c, out entry);
            if (listed) s.account.contacts[c] = new KeyValuePair<string[], int>(new[] { new string(name), new string(nameKana) }, s.account.contacts[c].Value);
            answer(s, c, listed ? null : "not a contact: " + c, callback);
        }

        internal static unsafe void deleteContact(Session* self, char* cid, SessionContactRequestCallback* callback)
        {
            SessionState s = Service.get<SessionState>(self);
            string c = new string(cid);
            answer(s, c, s.account == null ? "not logged in" : Service.deleteContact(s.account, c), callback);
        }

        internal static unsafe bool answerContactRequest(Session* self, char* cid, bool accept, VCException* ex)
        {
            SessionState s = Service.get<SessionState>(self);
            return loggedIn(s, ex) && result(Service.answerContactRequest(s.account, new string(cid), accept), ex);
        }

        internal static unsafe void getUserName(Session* self, SessionGetUserNameCallback* callback)
        {
            SessionState s = Service.get<SessionState>(self);
            VCException ex;
            if (!loggedIn(s, &ex))
            {
                vc_cli.Module1.OnGetUserNameFail(callback, &ex);
                return;
            }
            fixed (char* name = s.account.name) vc_cli.Module1.OnGetUserNameSuccess(callback, name);
        }

        internal static unsafe void addSessionListener(Session* self, VCSessionListener* listener) => Service.get<SessionState>(self).listeners.Add((IntPtr)listener);
        internal static unsafe void removeSessionListener(Session* self, VCSessionListener* listener) => Service.get<SessionState>(self).listeners.Remove((IntPtr)listener);
        internal static unsafe void addContactChangedListener(Session* self, VCContactChangedListener* listener) => Service.get<SessionState>(self).contactListeners.Add((IntPtr)listener);
        internal static unsafe void removeContactChangedListener(Session* self, VCContactChangedListener* listener) => Service.get<SessionState>(self).contactListeners.Remove((IntPtr)listener);

        internal static unsafe void addMessageHandler(Session* self, LocalMessageHandler* handler, char* protocol)
        {
            Service.get<SessionState>(self).handlers.Add(new KeyValuePair<IntPtr, string>((IntPtr)handler, new string(protocol)));
        }

        /// <summary>
        /// Detaches the handler from whichever session holds it.
        /// </summary>
        internal static unsafe void removeMessageHandler(LocalMessageHandler* handler)
        {
            IntPtr h = (IntPtr)handler;
            foreach (SessionState s in Service.sessions) s.handlers.RemoveAll(e => e.Key == h);
        }
    }
}
