// Stand-in for the video-conference service behind the native SDK: accounts, presence, contacts,
// messages and calls kept in this process. The token given at login names the account (its cid);
// an empty token is refused.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace vc
{
    /// <summary>
    /// Service keeps static registries: objects by an integer id that sits behind 4-byte native
    /// handles (alloc, get, free), accounts by cid, sessions and calls. Contacts are per-account
    /// views: a request marks the requester SUBSCRIBING and the target TO, and an acceptance or a
    /// matching request from the other side makes both BOTH. Notifications reach glue listeners
    /// through each(), which walks a copy of the list, so a callback may add or remove listeners
    /// without breaking the loop; each native Contact built by contact() is released after it is
    /// delivered. RemoteParty drives the far side through Conference.ring, accepted, rejected and
    /// left, and records the messages it receives. It turns error strings from Service into
    /// InvalidOperationException.
    /// </summary>
    internal class Account
    {
        internal string cid;
        internal string name = "";
        internal int presence = (int)vc_cli.Session.PresenceStateType.PRESENCE_OFFLINE;
        internal Dictionary<string, string> status = new Dictionary<string, string>();
        /// <summary>
        /// This account's view of its contacts by cid: [name, nameKana] and the Contact.State.
        /// </summary>
        internal Dictionary<string, KeyValuePair<string[], int>> contacts = new Dictionary<string, KeyValuePair<string[], int>>();
        internal List<SessionState> sessions = new List<SessionState>();
        internal RemoteParty remote;
    }

    internal class SessionState
    {
        internal Account account;
        internal int state;
        internal List<IntPtr> listeners = new List<IntPtr>();
        internal List<IntPtr> contactListeners = new List<IntPtr>();
        internal List<KeyValuePair<IntPtr, string>> handlers = new List<KeyValuePair<IntPtr, string>>();
        /// <summary>
        /// Native copies of returned strings, freed with the session.
        /// </summary>
        internal List<IntPtr> strings = new List<IntPtr>();
    }

    internal class Call
    {
        internal string confId;
        internal Account caller;
        internal Account callee;
        internal bool isPrivate;
        /// <summary>
        /// ringing, active or the way it ended: rejected, cancelled, ended.
        /// </summary>
        internal string state = "ringing";
        internal List<Account> members = new List<Account>();
    }

    internal static class Service
    {
        private static Dictionary<int, object> objects = new Dictionary<int, object>();
        private static int nextId = 1;
        internal static List<SessionState> sessions = new List<SessionState>();
        internal static Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        internal static List<Call> calls = new List<Call>();

        /// <summary>
        /// A native handle is 4 bytes holding the id of its state here.
        /// </summary>
        internal static unsafe void* alloc(object state)
        {
            int* handle = (int*)Marshal.AllocHGlobal(4);
            *handle = nextId++;
            objects[*handle] = state;
            return handle;
        }

        internal static unsafe T get<T>(void* handle) where T : class
        {
            object state;
            return handle != null && objects.TryGetValue(*(int*)handle, out state) ? state as T : null;
        }

        internal static unsafe void free(void* handle)
        {
            if (handle == null) return;
            objects.Remove(*(int*)handle);
            Marshal.FreeHGlobal((IntPtr)handle);
        }

        internal static Account account(string cid, bool create)
        {
            Account a;
            if (!accounts.TryGetValue(cid, out a) && create)
            {
                a = new Account { cid = cid, name = cid };
                accounts[cid] = a;
            }
            return a;
        }

        /// <summary>
        /// Calls each glue object in turn; one that throws is logged and the next one still runs.
        /// </summary>
        internal static void each(IEnumerable<IntPtr> targets, Action<IntPtr> call)
        {
            foreach (IntPtr target in new List<IntPtr>(targets))
            {
                try
                {
                    call(target);
                }
                catch (Exception ex)
                {
                    util_cli.Logger.getInstance().error("listener failed [{0}]", ex.Message);
                }
            }
        }

        internal static unsafe void fill(VCException* ex, int code, string message)
        {
            char* text = (char*)ex;
            int n = Math.Min(message.Length, 259);
            for (int i = 0; i < n; i++) text[i] = message[i];
            text[n] = '\0';
            *(int*)((byte*)ex + 520) = code;
        }

        /// <summary>
        /// The native contact as the viewer sees it: its own name for the contact, the contact's
        /// presence and extended status.
        /// </summary>
        internal static unsafe Contact* contact(Account viewer, Account target)
        {
            KeyValuePair<string[], int> entry;
            bool listed = viewer.contacts.TryGetValue(target.cid, out entry);
            Contact* c = (Contact*)Marshal.AllocHGlobal(sizeof(Contact));
            c->cid = (char*)Marshal.StringToHGlobalUni(target.cid);
            c->jid = (char*)Marshal.StringToHGlobalUni(target.cid);
            c->name = (char*)Marshal.StringToHGlobalUni(listed && entry.Key[0] != "" ? entry.Key[0] : target.name);
            c->nameKana = (char*)Marshal.StringToHGlobalUni(listed ? entry.Key[1] : "");
            c->presence = target.presence;
            c->state = listed ? entry.Value : (int)vc_cli.Contact.State.BOTH;
            c->statusCount = target.status.Count;
            c->statusKeys = (char**)Marshal.AllocHGlobal(IntPtr.Size * (target.status.Count + 1));
            c->statusValues = (char**)Marshal.AllocHGlobal(IntPtr.Size * (target.status.Count + 1));
            int i = 0;
            foreach (KeyValuePair<string, string> s in target.status)
            {
                c->statusKeys[i] = (char*)Marshal.StringToHGlobalUni(s.Key);
                c->statusValues[i++] = (char*)Marshal.StringToHGlobalUni(s.Value ?? "");
            }
            return c;
        }

        internal static unsafe void contactListChanged(Account viewer, Account target, vc_cli.ContactChangedListener.Reason reason)
        {
            foreach (SessionState s in new List<SessionState>(viewer.sessions))
            {
                Contact* c = contact(viewer, target);
                each(s.contactListeners, l => vc_cli.Module1.OnContactListChange((VCContactChangedListener*)l, c, (int)reason));
                Contact.release(c);
            }
        }

        /// <summary>
        /// Stores the presence and tells every account that lists this one.
        /// </summary>
        internal static unsafe void changePresence(Account a, int presence, Dictionary<string, string> status)
        {
            a.presence = presence;
            a.status = status;
            foreach (Account viewer in new List<Account>(accounts.Values))
            {
                if (!viewer.contacts.ContainsKey(a.cid)) continue;
                foreach (SessionState s in new List<SessionState>(viewer.sessions))
                {
                    Contact* c = contact(viewer, a);
                    each(s.contactListeners, l => vc_cli.Module1.OnContactPresenceChange((VCContactChangedListener*)l, c));
                    Contact.release(c);
                }
            }
        }

        /// <summary>
        /// Null when sent; otherwise the reason it was not.
        /// </summary>
        internal static unsafe string deliver(Account from, string to, string protocol, string body)
        {
            Account target = account(to, false);
            if (target == null) return "unknown cid: " + to;
            if (target.remote != null) target.remote.received.Add(new[] { from.cid, protocol, body });
            foreach (SessionState s in new List<SessionState>(target.sessions))
            {
                List<IntPtr> handlers = new List<IntPtr>();
                foreach (KeyValuePair<IntPtr, string> h in s.handlers) if (h.Value == protocol) handlers.Add(h.Key);
                fixed (char* f = from.cid) fixed (char* p = protocol) fixed (char* b = body)
                {
                    char* pf = f, pp = p, pb = b;
                    each(handlers, h => vc_cli.Module1.OnMessage((LocalMessageHandler*)h, pf, pp, pb));
                }
            }
            return null;
        }

        /// <summary>
        /// A request both sides made becomes a mutual contact at once.
        /// </summary>
        internal static string requestContact(Account a, string cid, string name, string nameKana, string senderName, string senderNameKana)
        {
            Account target = account(cid, false);
            if (target == null || target == a) return "cannot add contact: " + cid;
            KeyValuePair<string[], int> theirs;
            if (target.contacts.TryGetValue(a.cid, out theirs) && theirs.Value == (int)vc_cli.Contact.State.SUBSCRIBING)
            {
                a.contacts[cid] = new KeyValuePair<string[], int>(new[] { name, nameKana }, (int)vc_cli.Contact.State.BOTH);
                target.contacts[a.cid] = new KeyValuePair<string[], int>(theirs.Key, (int)vc_cli.Contact.State.BOTH);
                contactListChanged(a, target, vc_cli.ContactChangedListener.Reason.ADDED);
                contactListChanged(target, a, vc_cli.ContactChangedListener.Reason.ADDED);
                return null;
            }
            a.contacts[cid] = new KeyValuePair<string[], int>(new[] { name, nameKana }, (int)vc_cli.Contact.State.SUBSCRIBING);
            target.contacts[a.cid] = new KeyValuePair<string[], int>(new[] { senderName, senderNameKana }, (int)vc_cli.Contact.State.TO);
            contactListChanged(a, target, vc_cli.ContactChangedListener.Reason.SENT_REQUEST);
            contactListChanged(target, a, vc_cli.ContactChangedListener.Reason.RECEIVED_REQUEST);
            return null;
        }

        internal static string answerContactRequest(Account a, string cid, bool accept)
        {
            KeyValuePair<string[], int> mine;
            Account requester = account(cid, false);
            if (requester == null || !a.contacts.TryGetValue(cid, out mine) || mine.Value != (int)vc_cli.Contact.State.TO) return "no contact request from " + cid;
            if (!accept) return deleteContact(a, cid);
            a.contacts[cid] = new KeyValuePair<string[], int>(mine.Key, (int)vc_cli.Contact.State.BOTH);
            requester.contacts[a.cid] = new KeyValuePair<string[], int>(requester.contacts[a.cid].Key, (int)vc_cli.Contact.State.BOTH);
            contactListChanged(a, requester, vc_cli.ContactChangedListener.Reason.ADDED);
            contactListChanged(requester, a, vc_cli.ContactChangedListener.Reason.ADDED);
            return null;
        }

        internal static string deleteContact(Account a, string cid)
        {
            Account other = account(cid, false);
            if (other == null || !a.contacts.ContainsKey(cid)) return "not a contact: " + cid;
            contactListChanged(a, other, vc_cli.ContactChangedListener.Reason.REMOVED);
            contactListChanged(other, a, vc_cli.ContactChangedListener.Reason.REMOVED);
            a.contacts.Remove(cid);
            other.contacts.Remove(a.cid);
            return null;
        }
    }

    /// <summary>
    /// The other end of the service: a user elsewhere whose doings tests and tries script.
    /// </summary>
    public class RemoteParty
    {
        private Account account;
        internal List<string[]> received = new List<string[]>();
        internal Call call;

        /// <summary>
        /// Registers the account of cid with its display name.
        /// </summary>
        public RemoteParty(string cid, string name)
        {
            account = Service.account(cid, true);
            account.name = name;
            account.remote = this;
        }

        /// <summary>
        /// Messages sent to this party, each as { from, protocol, body }.
        /// </summary>
        public IList<string[]> getReceivedMessages() => received;

        /// <summary>
        /// The state of this party's current or last call: none, ringing, active, rejected,
        /// cancelled or ended.
        /// </summary>
        public string getCallState() => call == null ? "none" : call.state;

        public void changePresence(vc_cli.Session.PresenceStateType presence, Dictionary<string, string> status)
        {
            Service.changePresence(account, (int)presence, new Dictionary<string, string>(status ?? new Dictionary<string, string>()));
        }

        /// <summary>
        /// The presence and extended status of another account, as the service holds them.
        /// </summary>
        public vc_cli.Session.PresenceStateType getPresence(string cid) => (vc_cli.Session.PresenceStateType)Service.account(cid, false).presence;

        public Dictionary<string, string> getExtendedStatus(string cid) => new Dictionary<string, string>(Service.account(cid, false).status);

        public void sendMessage(string to, string protocol, string jsonBody)
        {
            string error = Service.deliver(account, to, protocol, jsonBody);
            if (error != null) throw new InvalidOperationException(error);
        }

        public void addContact(string cid, string name)
        {
            string error = Service.requestContact(account, cid, name, "", account.name, "");
            if (error != null) throw new InvalidOperationException(error);
        }

        /// <summary>
        /// Calls cid; the call rings at the conference of that user.
        /// </summary>
        public void ring(string cid)
        {
            Account callee = Service.account(cid, false);
            if (callee == null) throw new InvalidOperationException("unknown cid: " + cid);
            call = new Call { caller = account, callee = callee };
            Service.calls.Add(call);
            Conference.ring(call);
        }

        /// <summary>
        /// Answers the call ringing at this party.
        /// </summary>
        public void accept()
        {
            if (call == null || call.state != "ringing" || call.callee != account) throw new InvalidOperationException("no call ringing");
            Conference.accepted(call);
        }

        public void reject()
        {
            if (call == null || call.state != "ringing" || call.callee != account) throw new InvalidOperationException("no call ringing");
            Conference.rejected(call);
        }

        public void leave()
        {
            if (call == null || call.state != "active") throw new InvalidOperationException("not in a call");
            Conference.left(call, account);
        }
    }
}
