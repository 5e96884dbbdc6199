using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using util_cli;

/// <summary>
/// The gcroot holders: one GCHandle kept as a 32-bit int at +0.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct ConferenceListenerRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct AttendeeListCallbackRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct ShareStatusCallbackRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct ContactChangedListenerRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct LogUploadCallbackRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct RecorderRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct SessionListenerRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct ContactRequestCallbackRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct UserNameCallbackRoot { [FieldOffset(0)] internal int handle; }
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct MessageHandlerRoot { [FieldOffset(0)] internal int handle; }

/// <summary>
/// The native glue objects: the native base at +0 and the managed root at +4.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct VCConferenceListener { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal ConferenceListenerRoot root; }
/// <summary>
/// Every glue struct is 8 bytes, and the root must stay at +4 because the handlers reach it as self
/// + 4.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct ConferenceGetAttendeeListCallback { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal AttendeeListCallbackRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct ConferenceShareStatusCallback { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal ShareStatusCallbackRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct VCContactChangedListener { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal ContactChangedListenerRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct LogUploadClientCallback { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal LogUploadCallbackRoot root; }
/// <summary>
/// Shares LogUploadCallbackRoot with LogUploadClientCallback, so both tear down through
/// FreeLogUploadCallbackRoot.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct SessionUploadLogFileCallback { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal LogUploadCallbackRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct VCSessionListener { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal SessionListenerRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct SessionContactRequestCallback { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal ContactRequestCallbackRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct SessionGetUserNameCallback { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal UserNameCallbackRoot root; }
[StructLayout(LayoutKind.Explicit, Size = 8)] internal struct LocalMessageHandler { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal MessageHandlerRoot root; }
/// <summary>
/// A native window; only its address crosses.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4)] internal struct HWND__ { [FieldOffset(0)] internal int unused; }

namespace vc_cli
{
    /// <summary>
    /// Public, unlike the other glue structs, but with the same layout: base at +0, root at +4.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 8)] public struct RecordListenerImpl { [FieldOffset(0)] internal int vfptr; [FieldOffset(4)] internal RecorderRoot root; }

    internal partial class Module1
    {
        /// <summary>
        /// Native allocation, zero-filled; released by delete.
        /// </summary>
        internal unsafe static void* @new(uint size)
        {
            // Callers size the block to the struct, 8 bytes for every glue object; AllocHGlobal
            // throws rather than returning null when memory runs out.
            byte* p = (byte*)Marshal.AllocHGlobal((int)size);
            // AllocHGlobal leaves the block uninitialized; zeroing gives every glue object a zero
            // base and root until Init runs, and gives AllocStrings its zero terminator slot.
            for (uint i = 0; i < size; i++) p[i] = 0;
            return p;
        }
        internal unsafe static void delete(void* self)
        {
            // Only for blocks from @new, since FreeHGlobal pairs with AllocHGlobal.
            Marshal.FreeHGlobal((IntPtr)self);
        }

        /// <summary>
        /// The teardown calls free the managed root at +4 and leave the memory to delete.
        /// </summary>
        internal unsafe static void DestroyAttendeeListCallback(ConferenceGetAttendeeListCallback* self) => FreeAttendeeListCallbackRoot(&self->root);
        internal unsafe static void DestroyShareStatusCallback(ConferenceShareStatusCallback* self) => FreeShareStatusCallbackRoot(&self->root);
        internal unsafe static void DestroyConferenceListener(VCConferenceListener* self) => FreeConferenceListenerRoot(&self->root);
        internal unsafe static void DestroyLogUploadCallback(LogUploadClientCallback* self) => FreeLogUploadCallbackRoot(&self->root);
        internal unsafe static void DestroyContactRequestCallback(SessionContactRequestCallback* self) => FreeContactRequestCallbackRoot(&self->root);
        internal unsafe static void DestroyUserNameCallback(SessionGetUserNameCallback* self) => FreeUserNameCallbackRoot(&self->root);
        internal unsafe static void DestroyUploadLogFileCallback(SessionUploadLogFileCallback* self) => FreeLogUploadCallbackRoot(&self->root);
        internal unsafe static void DestroyMessageHandler(LocalMessageHandler* self) => FreeMessageHandlerRoot(&self->root);
        internal unsafe static void DestroySessionListener(VCSessionListener* self) => FreeSessionListenerRoot(&self->root);
        internal unsafe static void DestroyContactChangedListener(VCContactChangedListener* self) => FreeContactChangedListenerRoot(&self->root);
        /// <summary>
        /// The native exception keeps its text inline, so there is nothing to release.
        /// </summary>
        internal unsafe static void DestroyVCException(vc.VCException* self) { }

        [SecuritySafeCritical()]
        internal unsafe static vc_cli.SessionListener GetSessionListener(SessionListenerRoot* self)
        {
            // The int at +0 of the root is a GCHandle; its Target is null until a managed object
            // has been stored in it.
            return (vc_cli.SessionListener)((GCHandle)new IntPtr(*(int*)(self))).Target;
        }
        [SecuritySafeCritical()]
        internal unsafe static vc_cli.Session.ContactRequestCallback GetContactRequestCallback(ContactRequestCallbackRoot* self)
        {
            return (vc_cli.Session.ContactRequestCallback)((GCHandle)new IntPtr(*(int*)(self))).Target;
        }
        [SecuritySafeCritical()]
        internal unsafe static vc_cli.Session.GetUserNameCallback GetUserNameCallback(UserNameCallbackRoot* self)
        {
            return (vc_cli.Session.GetUserNameCallback)((GCHandle)new IntPtr(*(int*)(self))).Target;
        }
        /// <summary>
        /// Same allocate-empty-handle and free-and-zero rules as the conference roots.
        /// </summary>
        [DebuggerStepThrough(), SecuritySafeCritical()]
        internal unsafe static void* InitRoot(void* self)
        {
            *(int*)(self) = (int)((IntPtr)GCHandle.Alloc(null)).ToPointer();
            // Returns its argument so the create calls can pass the result straight to the
            // matching Set.
            return self;
        }
        /// <summary>
        /// Frees the handle and zeroes the slot, so the root no longer holds the freed handle's
        /// value.
        /// </summary>
        [DebuggerStepThrough(), SecurityCritical()]
        internal unsafe static void FreeRoot(void* self)
        {
            ((GCHandle)new IntPtr(*(int*)(self))).Free();
            *(int*)(self) = 0;
        }
        /// <summary>
        /// Typed wrappers over InitRoot and FreeRoot; each Free must follow the Init of the same
        /// root.
        /// </summary>
        internal unsafe static SessionListenerRoot* InitSessionListenerRoot(SessionListenerRoot* self) => (SessionListenerRoot*)InitRoot(self);
        internal unsafe static void FreeSessionListenerRoot(SessionListenerRoot* self) => FreeRoot(self);
        internal unsafe static ContactRequestCallbackRoot* InitContactRequestCallbackRoot(ContactRequestCallbackRoot* self) => (ContactRequestCallbackRoot*)InitRoot(self);
        internal unsafe static void FreeContactRequestCallbackRoot(ContactRequestCallbackRoot* self) => FreeRoot(self);
        internal unsafe static UserNameCallbackRoot* InitUserNameCallbackRoot(UserNameCallbackRoot* self) => (UserNameCallbackRoot*)InitRoot(self);
        internal unsafe static void FreeUserNameCallbackRoot(UserNameCallbackRoot* self) => FreeRoot(self);
        internal unsafe static MessageHandlerRoot* InitMessageHandlerRoot(MessageHandlerRoot* self) => (MessageHandlerRoot*)InitRoot(self);
        internal unsafe static void FreeMessageHandlerRoot(MessageHandlerRoot* self) => FreeRoot(self);

        /// <summary>
        /// The vcc_create calls build a native glue object with its root set to the managed target.
        /// </summary>
        internal unsafe static VCSessionListener* vcc_createSessionListener(vc_cli.SessionListener target)
        {
            // 8 bytes matches Size = 8 of the glue struct: base pointer at +0, root at +4.
            VCSessionListener* self = (VCSessionListener*)@new(8);
            // The root gets its handle before the target is stored into it.
            SetSessionListener(InitSessionListenerRoot(&self->root), target);
            return self;
        }
        internal unsafe static VCContactChangedListener* vcc_createContactChangedListener(vc_cli.ContactChangedListener target)
        {
            VCContactChangedListener* self = (VCContactChangedListener*)@new(8);
            SetContactChangedListener(InitContactChangedListenerRoot(&self->root), target);
            return self;
        }
        internal unsafe static LocalMessageHandler* vcc_createMessageHandler(vc_cli.MessageHandler target)
        {
            LocalMessageHandler* self = (LocalMessageHandler*)@new(8);
            SetMessageHandler(InitMessageHandlerRoot(&self->root), target);
            return self;
        }
        internal unsafe static SessionContactRequestCallback* vcc_createContactRequestCallback(vc_cli.Session.ContactRequestCallback target)
        {
            SessionContactRequestCallback* self = (SessionContactRequestCallback*)@new(8);
            SetContactRequestCallback(InitContactRequestCallbackRoot(&self->root), target);
            return self;
        }
        internal unsafe static SessionGetUserNameCallback* vcc_createUserNameCallback(vc_cli.Session.GetUserNameCallback target)
        {
            SessionGetUserNameCallback* self = (SessionGetUserNameCallback*)@new(8);
            SetUserNameCallback(InitUserNameCallbackRoot(&self->root), target);
            return self;
        }
        /// <summary>
        /// No target is stored: the root holds an empty handle, and OnLogUploadError checks for a
        /// target before calling it.
        /// </summary>
        internal unsafe static LogUploadClientCallback* vcc_createLogUploadCallback()
        {
            LogUploadClientCallback* self = (LogUploadClientCallback*)@new(8);
            InitLogUploadCallbackRoot(&self->root);
            return self;
        }
        internal unsafe static VCConferenceListener* vcc_createConferenceListener(vc_cli.ConferenceListener target)
        {
            VCConferenceListener* self = (VCConferenceListener*)@new(8);
            SetConferenceListener(InitConferenceListenerRoot(&self->root), target);
            return self;
        }
        /// <summary>
        /// Also created with an empty root and no target stored.
        /// </summary>
        internal unsafe static ConferenceGetAttendeeListCallback* vcc_createAttendeeListCallback()
        {
            ConferenceGetAttendeeListCallback* self = (ConferenceGetAttendeeListCallback*)@new(8);
            InitAttendeeListCallbackRoot(&self->root);
            return self;
        }
        internal unsafe static ConferenceShareStatusCallback* vcc_createShareStatusCallback()
        {
            ConferenceShareStatusCallback* self = (ConferenceShareStatusCallback*)@new(8);
            InitShareStatusCallbackRoot(&self->root);
            return self;
        }

        /// <summary>
        /// The vcc_delete and vcc_unset calls detach the object from the native side, then tear it
        /// down; the caller frees the memory.
        /// </summary>
        internal unsafe static void vcc_deleteConferenceListener(VCConferenceListener* self)
        {
            // The object is removed from the native side while its root still holds a live handle,
            // and only then is the root freed.
            vc.Conference.removeListener(self);
            DestroyConferenceListener(self);
        }
        internal unsafe static void vcc_deleteMessageHandler(LocalMessageHandler* self)
        {
            vc.Session.removeMessageHandler(self);
            DestroyMessageHandler(self);
        }
        internal unsafe static void vcc_Conference_unset_GetAttendeeListCallback(ConferenceGetAttendeeListCallback* self)
        {
            vc.Conference.unsetCallback(self);
            DestroyAttendeeListCallback(self);
        }
        internal unsafe static void vcc_Conference_unset_AddShareCallback(ConferenceShareStatusCallback* self)
        {
            vc.Conference.unsetCallback(self);
            DestroyShareStatusCallback(self);
        }
        internal unsafe static void vcc_Conference_unset_RemoveShareCallback(ConferenceShareStatusCallback* self)
        {
            vc.Conference.unsetCallback(self);
            DestroyShareStatusCallback(self);
        }
        internal static void vcc_deleteConferenceAllInstance()
        {
            vc.Conference.deleteAllInstance();
        }

        /// <summary>
        /// A contact built from the native contact; the native one stays with its owner.
        /// </summary>
        internal unsafe static vc_cli.Contact ToContact(vc.Contact* contact)
        {
            // Keys and values are copied as new strings; a repeated key keeps its last value, and
            // a statusCount of 0 gives an empty map.
            Dictionary<string, string> status = new Dictionary<string, string>();
            for (int i = 0; i < contact->statusCount; i++)
            {
                status[new string(contact->statusKeys[i])] = new string(contact->statusValues[i]);
            }
            // presence and state are cast straight from their native ints to the managed enums.
            vc_cli.Contact.Builder builder = new vc_cli.Contact.Builder()
                .jid(new string(contact->jid)).cid(new string(contact->cid)).name(new string(contact->name)).nameKana(new string(contact->nameKana))
                .presenceStateType((vc_cli.Session.PresenceStateType)contact->presence).extendedStatus(status).state((vc_cli.Contact.State)contact->state);
            return new vc_cli.Contact(builder);
        }
        internal unsafe static List<vc_cli.Contact> ToContactList(vc.Contact** list, int count)
        {
            List<vc_cli.Contact> contacts = new List<vc_cli.Contact>();
            // A count of 0 yields an empty list; each entry is copied by ToContact.
            for (int i = 0; i < count; i++) contacts.Add(ToContact(list[i]));
            return contacts;
        }
        /// <summary>
        /// The text starts the native exception and the error code is the int at +520.
        /// </summary>
        internal unsafe static vc_cli.SessionException ToSessionException(vc.VCException* ex)
        {
            // The detail is always CONTACT_ERROR_UNKNOWN, since only the code and the text are
            // read from the native exception.
            return new vc_cli.SessionException((vc_cli.SessionException.SessionError)(*(int*)((byte*)ex + 520)), vc_cli.SessionException.SessionDetailError.CONTACT_ERROR_UNKNOWN, new string((char*)ex));
        }
        internal unsafe static vc_cli.ConferenceException ToConferenceException(vc.VCException* ex)
        {
            // Same layout as ToSessionException; the detail is always CONFERENCE_ERROR_UNKNOWN.
            return new vc_cli.ConferenceException((vc_cli.ConferenceException.ConferenceError)(*(int*)((byte*)ex + 520)), vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, new string((char*)ex));
        }
        /// <summary>
        /// Copies the strings to native memory; FreeStrings with the same count releases them.
        /// </summary>
        internal unsafe static char** AllocStrings(IEnumerable<string> strings)
        {
            List<string> list = new List<string>(strings);
            // One more slot than strings, zero-filled by @new, so the last entry is a null
            // pointer; 3 strings with 8-byte pointers take 32 bytes.
            char** array = (char**)@new((uint)(IntPtr.Size * (list.Count + 1)));
            // Each string is a separate UTF-16 block; a null entry is copied as an empty string.
            for (int i = 0; i < list.Count; i++) array[i] = (char*)Marshal.StringToHGlobalUni(list[i] ?? "");
            return array;
        }
        internal unsafe static void FreeStrings(char** array, int count)
        {
            // count must be the string count given to AllocStrings; the array itself goes back
            // through delete.
            for (int i = 0; i < count; i++) Marshal.FreeHGlobal((IntPtr)array[i]);
            delete(array);
        }

        internal unsafe static void OnError(VCSessionListener* self, vc.VCException* error)
        {
            Logger.getInstance().debug("VCSessionListener::onError()", new object[]
            {
            });
            // Converted outside the try, so only an exception thrown by the listener is caught and
            // logged.
            vc_cli.SessionException exception = ToSessionException(error);
            try
            {
                // self + 4 is the root field of the glue object, at FieldOffset(4).
                GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onError(exception);
            }
            catch (Exception ex)
            {
                // The listener is not told of its own onError failure; the exception is only
                // logged.
                Logger.getInstance().error("Error in onError() [{0}]", new object[]
                {
                    ex.Message
                });
            }
        }
        /// <summary>
        /// The contact handlers have no error callback to report to, so a listener's exception is
        /// logged and dropped.
        /// </summary>
        internal unsafe static void OnContactPresenceChange(VCContactChangedListener* self, vc.Contact* contact)
        {
            Logger.getInstance().debug("VCContactChangedListener::onContactPresenceChange()", new object[]
            {
            });
            // Built before the try, so a failure converting the native contact is not caught here.
            vc_cli.Contact managedContact = ToContact(contact);
            try
            {
                GetContactChangedListener((ContactChangedListenerRoot*)(unchecked((void*)((long)self + 4L)))).onContactPresenceChange(managedContact);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error in onContactPresenceChange() [{0}]", new object[]
                {
                    ex.Message
                });
            }
        }
        internal unsafe static void OnContactListChange(VCContactChangedListener* self, vc.Contact* contact, int reason)
        {
            Logger.getInstance().debug("VCContactChangedListener::onContactListChange({0})", new object[]
            {
                reason
            });
            vc_cli.Contact managedContact = ToContact(contact);
            try
            {
                // reason is cast to the managed Reason enum without a check.
                GetContactChangedListener((ContactChangedListenerRoot*)(unchecked((void*)((long)self + 4L)))).onContactListChange(managedContact, (vc_cli.ContactChangedListener.Reason)reason);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error in onContactListChange() [{0}]", new object[]
                {
                    ex.Message
                });
            }
        }
        /// <summary>
        /// A body that is not a JSON object is logged and dropped before the handler is called.
        /// </summary>
        internal unsafe static void OnMessage(LocalMessageHandler* self, char* from, char* protocol, char* body)
        {
            Logger.getInstance().debug("LocalMessageHandler::onMessage()", new object[]
            {
            });
            try
            {
                // All three strings are copied into managed strings before the handler runs.
                LocalMessage message = new LocalMessage();
                message.SetProtocol(new string(protocol));
                message.SetBody(new JSONObject(new string(body)));
                ResolveMessageHandler((MessageHandlerRoot*)(unchecked((void*)((long)self + 4L)))).onMessage(new string(from), message);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error in onMessage() [{0}]", new object[]
                {
                    ex.Message
                });
            }
        }
        internal unsafe static void OnContactRequestSuccess(SessionContactRequestCallback* self, char* cid)
        {
            // ?. skips the call when the root holds no target, so the result is dropped.
            GetContactRequestCallback((ContactRequestCallbackRoot*)(unchecked((void*)((long)self + 4L))))?.onContactRequestSuccess(new string(cid));
        }
        internal unsafe static void OnContactRequestFail(SessionContactRequestCallback* self, vc.VCException* error)
        {
            GetContactRequestCallback((ContactRequestCallbackRoot*)(unchecked((void*)((long)self + 4L))))?.onContactRequestFail(ToSessionException(error));
        }
        internal unsafe static void OnGetUserNameSuccess(SessionGetUserNameCallback* self, char* userName)
        {
            GetUserNameCallback((UserNameCallbackRoot*)(unchecked((void*)((long)self + 4L))))?.onGetUserNameSuccess(new string(userName));
        }
        internal unsafe static void OnGetUserNameFail(SessionGetUserNameCallback* self, vc.VCException* error)
        {
            GetUserNameCallback((UserNameCallbackRoot*)(unchecked((void*)((long)self + 4L))))?.onGetUserNameFail(ToSessionException(error));
        }
        /// <summary>
        /// Same null-target rule as the other log-upload handlers; the error code is the int at +520.
        /// </summary>
        internal unsafe static void OnLogUploadError(LogUploadClientCallback* self, vc.VCException* error)
        {
            Logger.getInstance().debug("LogUploadClientCallback::onError()", new object[]
            {
            });
            // The root address is taken once and used for both the check and the call.
            LogUploadCallbackRoot* root = (LogUploadCallbackRoot*)unchecked((void*)((long)self + 4L));
            if (GetLogUploadCallback(root) != null)
            {
                ResolveLogUploadCallback(root).onError(new vc_cli.LogUploadClient.LogUploadClientException((vc_cli.LogUploadClient.LogUploadError)(*(int*)((byte*)error + 520)), new string((char*)error)));
            }
        }
        /// <summary>
        /// The contact handlers of the conference follow the conference pattern; the contact is
        /// built before the try.
        /// </summary>
        internal unsafe static void OnRinging(VCConferenceListener* self, vc.Contact* contact, [MarshalAs(UnmanagedType.U1)] bool isPrivate)
        {
            Logger.getInstance().debug("VCConferenceListener::onRinging()", new object[]
            {
            });
            vc_cli.Contact managedContact = ToContact(contact);
            try
            {
                GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onRinging(managedContact, isPrivate);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error in onRinging() [{0}]", new object[]
                {
                    ex.Message
                });
                // The listener's exception goes back to the same listener as an INTERNAL_ERROR
                // whose text carries the original message.
                vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onRinging() [" + ex.Message + "]");
                // An exception thrown by onConferenceError itself is not caught and leaves this
                // handler.
                GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
            }
        }
        internal unsafe static void OnAccepted(VCConferenceListener* self, vc.Contact* contact)
        {
            Logger.getInstance().debug("VCConferenceListener::onAccepted()", new object[]
            {
            });
            vc_cli.Contact managedContact = ToContact(contact);
            try
            {
                GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onAccepted(managedContact);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error in onAccepted() [{0}]", new object[]
                {
                    ex.Message
                });
                vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onAccepted() [" + ex.Message + "]");
                GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
            }
        }
        internal unsafe static void OnRejected(VCConferenceListener* self, vc.Contact* contact)
        {
            Logger.getInstance().debug("VCConferenceListener::onRejected()", new object[]
            {
            });
            vc_cli.Contact managedContact = ToContact(contact);
            try
            {
                GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onRejected(managedContact);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error in onRejected() [{0}]", new object[]
                {
                    ex.Message
                });
                vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onRejected() [" + ex.Message + "]");
                GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
            }
        }
        /// <summary>
        /// Like the share-status handlers, the attendee-list handlers have no try/catch.
        /// </summary>
        internal unsafe static void OnGetAttendeeListSuccess(ConferenceGetAttendeeListCallback* self, vc.Contact** list, int count)
        {
            Logger.getInstance().debug("ConferenceGetAttendeeListCallback::onGetAttendeeListSuccess()", new object[]
            {
            });
            List<vc_cli.Contact> attendees = ToContactList(list, count);
            // The whole list is copied before the callback runs, so the callback never sees native
            // contact pointers.
            GetAttendeeListCallback((AttendeeListCallbackRoot*)(unchecked((void*)((long)self + 4L)))).onGetAttendeeListSuccess(attendees);
        }
        internal unsafe static void OnGetAttendeeListFail(ConferenceGetAttendeeListCallback* self, vc.VCException* error)
        {
            Logger.getInstance().debug("ConferenceGetAttendeeListCallback::onGetAttendeeListFail()", new object[]
            {
            });
            GetAttendeeListCallback((AttendeeListCallbackRoot*)(unchecked((void*)((long)self + 4L)))).onGetAttendeeListFail(ToConferenceException(error));
        }
    }
}
