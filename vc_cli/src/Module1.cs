/*
 * Bridges unmanaged callback objects to managed listener objects. Each unmanaged object here
 * (conference and session listeners, share-status and log-upload callbacks, the record listener)
 * carries a root 4 bytes in, and the first 4 bytes of that root hold a GCHandle value stored as an
 * int. An Init method allocates that handle (InitRecorderRoot also sets its target), a Set method
 * points it at the managed object, Get or Resolve methods read the target back, and a Free method
 * releases the handle and writes 0 into the slot. The On handlers convert unmanaged arguments into
 * managed ones, log, and forward to the managed target. Conference and session handlers turn
 * listener exceptions into error reports, while share-status, log-upload and recorder handlers do
 * not catch. The remaining helpers fill encoding and frame-size structures and read error codes at
 * fixed byte offsets.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using vc;
using vc_cli;
using util_cli;
namespace vc_cli;
internal partial class Module1
{
    /// <summary>
    /// Runs the teardown call DestroyAttendeeListCallback on the callback, then frees its memory
    /// only when bit 0 of flags is set. With bit 0 clear the object is torn down in place and its
    /// storage stays with the caller. The same pointer is returned either way.
    /// </summary>
    internal unsafe static void* DeleteAttendeeListCallback(ConferenceGetAttendeeListCallback* self, uint flags)
    {
        DestroyAttendeeListCallback(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule as DeleteAttendeeListCallback, with
    /// DestroyShareStatusCallback as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteShareStatusCallback(ConferenceShareStatusCallback* self, uint flags)
    {
        DestroyShareStatusCallback(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyConferenceListener as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteConferenceListener(VCConferenceListener* self, uint flags)
    {
        DestroyConferenceListener(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Reads the GCHandle value kept as a 32-bit int in the root's first four bytes and replaces
    /// that handle's target with the listener. The handle value in the slot does not change. The
    /// slot must already hold the value written by InitConferenceListenerRoot, because the cast
    /// back to GCHandle needs a live handle. The root pointer is returned so calls can be chained.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static ConferenceListenerRoot* SetConferenceListener(ConferenceListenerRoot* self, vc_cli.ConferenceListener target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Same handle-retargeting step as SetConferenceListener, applied to the attendee-list callback
    /// root. Only the target changes; the stored handle value stays as InitAttendeeListCallbackRoot
    /// wrote it.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static AttendeeListCallbackRoot* SetAttendeeListCallback(AttendeeListCallbackRoot* self, vc_cli.Conference.GetAttendeeListCallback target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Same handle-retargeting step, applied to the share-status callback root, which
    /// InitShareStatusCallbackRoot must have set up first.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static ShareStatusCallbackRoot* SetShareStatusCallback(ShareStatusCallbackRoot* self, vc_cli.Conference.ShareStatusCallback target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Forwards the active-conference event to the managed listener. If the listener throws, the
    /// message is logged and wrapped as an INTERNAL_ERROR with CONFERENCE_ERROR_UNKNOWN detail, and
    /// that error is handed to the same listener's onConferenceError.
    /// </summary>
    internal unsafe static void OnConferenceActive(VCConferenceListener* self, [MarshalAs(UnmanagedType.U1)] bool isPrivate, char* confId)
    {
        Logger.getInstance().debug("VCConferenceListener::onConferenceActive()", new object[]
        {
        });
        // new string(char*) reads UTF-16 characters up to the first NUL, so confId must be
        // NUL-terminated. The copy runs before the try, so a failure here is not reported through
        // onConferenceError.
        string conferenceId = new string(confId);
        try
        {
            // Adding 4 to self reaches the ConferenceListenerRoot inside the unmanaged object.
            // GetConferenceListener then turns the GCHandle stored there into the managed
            // listener.
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceActive(isPrivate, conferenceId);
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onConferenceActive() [{0}]", new object[]
            {
                ex.Message
            });
            // Example: if the listener throws with message "x", the ConferenceException text
            // becomes "Error in onConferenceActive() [x]". The logged line carries the same
            // message.
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onConferenceActive() [" + ex.Message + "]");
            // The listener is looked up again through the same root. This call sits outside any
            // try, so an exception thrown by onConferenceError leaves this method.
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same log, forward and report-on-exception pattern as OnConferenceActive, with no arguments
    /// to convert.
    /// </summary>
    internal unsafe static void OnConferenceEnded(VCConferenceListener* self)
    {
        Logger.getInstance().debug("VCConferenceListener::onConferenceEnded()", new object[]
        {
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceEnded();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onConferenceEnded() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onConferenceEnded() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnConferenceEnded, forwarding to onInviteCancelled. A listener exception is
    /// reported through onConferenceError with this method's name in the text.
    /// </summary>
    internal unsafe static void OnInviteCancelled(VCConferenceListener* self)
    {
        Logger.getInstance().debug("VCConferenceListener::onInviteCancelled()", new object[]
        {
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onInviteCancelled();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onInviteCancelled() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onInviteCancelled() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnConferenceEnded, forwarding to onInviteTrying.
    /// </summary>
    internal unsafe static void OnInviteTrying(VCConferenceListener* self)
    {
        Logger.getInstance().debug("VCConferenceListener::onInviteTrying()", new object[]
        {
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onInviteTrying();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onInviteTrying() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onInviteTrying() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnConferenceEnded, forwarding to onInviting.
    /// </summary>
    internal unsafe static void OnInviting(VCConferenceListener* self)
    {
        Logger.getInstance().debug("VCConferenceListener::onInviting()", new object[]
        {
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onInviting();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onInviting() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onInviting() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnConferenceActive. The NUL-terminated confId is copied into a managed
    /// string before the try and then passed to onJoinAccepted.
    /// </summary>
    internal unsafe static void OnJoinAccepted(VCConferenceListener* self, char* confId)
    {
        Logger.getInstance().debug("VCConferenceListener::onJoinAccepted()", new object[]
        {
        });
        string conferenceId = new string(confId);
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onJoinAccepted(conferenceId);
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onJoinAccepted() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onJoinAccepted() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnConferenceEnded, forwarding to onLeaving.
    /// </summary>
    internal unsafe static void OnLeaving(VCConferenceListener* self)
    {
        Logger.getInstance().debug("VCConferenceListener::onLeaving()", new object[]
        {
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onLeaving();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onLeaving() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onLeaving() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnConferenceEnded, forwarding to onRoomCreated.
    /// </summary>
    internal unsafe static void OnRoomCreated(VCConferenceListener* self)
    {
        Logger.getInstance().debug("VCConferenceListener::onRoomCreated()", new object[]
        {
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onRoomCreated();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onRoomCreated() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onRoomCreated() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Unlike the argument-free handlers, the debug line includes isAdding through its {0}
    /// placeholder. The flag is passed to onShare unchanged.
    /// </summary>
    internal unsafe static void OnShare(VCConferenceListener* self, [MarshalAs(UnmanagedType.U1)] bool isAdding)
    {
        Logger.getInstance().debug("VCConferenceListener::onShare({0})", new object[]
        {
            isAdding
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onShare(isAdding);
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onShare() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onShare() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Logs code and count through two placeholders and passes both to onKeyNotice unchanged as
    /// uint. No conversion or range check is applied.
    /// </summary>
    internal unsafe static void OnKeyNotice(VCConferenceListener* self, uint code, uint count)
    {
        Logger.getInstance().debug("VCConferenceListener::onKeyNotice({0}, {1})", new object[]
        {
            code,
            count
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onKeyNotice(code, count);
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onKeyNotice() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onKeyNotice() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// participantId is built before the debug call so it can appear in the message, and media_type
    /// is logged as its int value. The unmanaged enum and the uint button id are cast straight to
    /// vc_cli.MediaType and vc_cli.ButtonId, so both enum sets must keep matching numeric values. A
    /// value with no named member still converts, because C# enum casts are not range-checked.
    /// </summary>
    internal unsafe static void OnParticipantClicked(VCConferenceListener* self, char* cid, vc.Conference.MediaType media_type, uint buttonId, uint count)
    {
        string participantId = new string(cid);
        Logger.getInstance().debug("VCConferenceListener::onParticipantClicked({0}, {1}, {2}, {3})", new object[]
        {
            participantId,
            (int)media_type,
            buttonId,
            count
        });
        try
        {
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onParticipantClicked(participantId, (vc_cli.MediaType)media_type, (vc_cli.ButtonId)buttonId, count);
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onParticipantClicked() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.ConferenceException error = new vc_cli.ConferenceException(vc_cli.ConferenceException.ConferenceError.INTERNAL_ERROR, vc_cli.ConferenceException.ConferenceDetailError.CONFERENCE_ERROR_UNKNOWN, "Error in onParticipantClicked() [" + ex.Message + "]");
            GetConferenceListener((ConferenceListenerRoot*)(unchecked((void*)((long)self + 4L)))).onConferenceError(error);
        }
    }
    /// <summary>
    /// Window overload: the HWND pointer is only wrapped in an IntPtr and never dereferenced here.
    /// There is no try/catch, so an exception from the managed onAddShare propagates to whatever
    /// called this method.
    /// </summary>
    internal unsafe static void OnAddShare(ConferenceShareStatusCallback* self, [MarshalAs(UnmanagedType.U1)] bool succeeded, HWND__* windowHandle)
    {
        Logger.getInstance().debug("ConferenceShareStatusCallback::onAddShare()", new object[]
        {
        });
        IntPtr handle = new IntPtr(unchecked((void*)windowHandle));
        GetShareStatusCallback((ShareStatusCallbackRoot*)(unchecked((void*)((long)self + 4L)))).onAddShare(succeeded, handle);
    }
    /// <summary>
    /// Window overload of the remove event; same wrapping, and likewise no exception handling.
    /// </summary>
    internal unsafe static void OnRemoveShare(ConferenceShareStatusCallback* self, [MarshalAs(UnmanagedType.U1)] bool succeeded, HWND__* windowHandle)
    {
        Logger.getInstance().debug("ConferenceShareStatusCallback::onRemoveShare()", new object[]
        {
        });
        IntPtr handle = new IntPtr(unchecked((void*)windowHandle));
        GetShareStatusCallback((ShareStatusCallbackRoot*)(unchecked((void*)((long)self + 4L)))).onRemoveShare(succeeded, handle);
    }
    /// <summary>
    /// Device-path overload. C# picks it over the window overload by the char* parameter type. The
    /// NUL-terminated path is copied into a managed string before forwarding.
    /// </summary>
    internal unsafe static void OnAddShare(ConferenceShareStatusCallback* self, [MarshalAs(UnmanagedType.U1)] bool succeeded, char* devicePath)
    {
        Logger.getInstance().debug("ConferenceShareStatusCallback::onAddShare()", new object[]
        {
        });
        string path = new string(devicePath);
        GetShareStatusCallback((ShareStatusCallbackRoot*)(unchecked((void*)((long)self + 4L)))).onAddShare(succeeded, path);
    }
    /// <summary>
    /// Device-path overload of the remove event; the path is copied the same way, with no exception
    /// handling.
    /// </summary>
    internal unsafe static void OnRemoveShare(ConferenceShareStatusCallback* self, [MarshalAs(UnmanagedType.U1)] bool succeeded, char* devicePath)
    {
        Logger.getInstance().debug("ConferenceShareStatusCallback::onRemoveShare()", new object[]
        {
        });
        string path = new string(devicePath);
        GetShareStatusCallback((ShareStatusCallbackRoot*)(unchecked((void*)((long)self + 4L)))).onRemoveShare(succeeded, path);
    }
    /// <summary>
    /// Allocates a normal GCHandle whose target is null and writes its value into the root's first
    /// 4 bytes. The listener is attached later through SetConferenceListener. Each call needs a
    /// matching FreeConferenceListenerRoot, because a GCHandle stays allocated until it is freed.
    /// </summary>
    [DebuggerStepThrough(), SecuritySafeCritical()]
    internal unsafe static ConferenceListenerRoot* InitConferenceListenerRoot(ConferenceListenerRoot* self)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)(self) = (int)handlePtr.ToPointer();
        return self;
    }
    /// <summary>
    /// Turns the stored int back into the GCHandle, releases it, and then writes 0 into the slot.
    /// Releasing drops the handle's reference to the listener; nothing here disposes the listener
    /// itself. After this, Set and Get must not be called on the root until it is initialized
    /// again.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static void FreeConferenceListenerRoot(ConferenceListenerRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)(self) = 0;
    }
    /// <summary>
    /// Returns the handle's current target cast to ConferenceListener. Until SetConferenceListener
    /// runs, this is the null given to GCHandle.Alloc. A target of another type would make the cast
    /// throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.ConferenceListener GetConferenceListener(ConferenceListenerRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.ConferenceListener)handle.Target;
    }
    /// <summary>
    /// Attendee-list counterpart of InitConferenceListenerRoot: it allocates an empty handle whose
    /// target is later set by SetAttendeeListCallback.
    /// </summary>
    [DebuggerStepThrough(), SecuritySafeCritical()]
    internal unsafe static AttendeeListCallbackRoot* InitAttendeeListCallbackRoot(AttendeeListCallbackRoot* self)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)(self) = (int)handlePtr.ToPointer();
        return self;
    }
    /// <summary>
    /// Releases the attendee-list handle and zeroes the slot. Pair it with exactly one
    /// InitAttendeeListCallbackRoot.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static void FreeAttendeeListCallbackRoot(AttendeeListCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)(self) = 0;
    }
    /// <summary>
    /// Reads back the attendee-list callback. It is null until SetAttendeeListCallback has run.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.Conference.GetAttendeeListCallback GetAttendeeListCallback(AttendeeListCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.Conference.GetAttendeeListCallback)handle.Target;
    }
    /// <summary>
    /// Share-status counterpart of InitConferenceListenerRoot. The handle starts with a null
    /// target, so the share handlers need SetShareStatusCallback to have run before an event
    /// arrives.
    /// </summary>
    [DebuggerStepThrough(), SecuritySafeCritical()]
    internal unsafe static ShareStatusCallbackRoot* InitShareStatusCallbackRoot(ShareStatusCallbackRoot* self)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)(self) = (int)handlePtr.ToPointer();
        return self;
    }
    /// <summary>
    /// Releases the share-status handle and writes 0 into its slot.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static void FreeShareStatusCallbackRoot(ShareStatusCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)(self) = 0;
    }
    /// <summary>
    /// Returns the share-status callback that the OnAddShare and OnRemoveShare overloads call into.
    /// It is null before SetShareStatusCallback.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.Conference.ShareStatusCallback GetShareStatusCallback(ShareStatusCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.Conference.ShareStatusCallback)handle.Target;
    }
    /// <summary>
    /// Allocates the contact-changed handle with a null target. SetContactChangedListener fills it
    /// in later.
    /// </summary>
    [DebuggerStepThrough(), SecuritySafeCritical()]
    internal unsafe static ContactChangedListenerRoot* InitContactChangedListenerRoot(ContactChangedListenerRoot* self)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)(self) = (int)handlePtr.ToPointer();
        return self;
    }
    /// <summary>
    /// Releases the contact-changed handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static void FreeContactChangedListenerRoot(ContactChangedListenerRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)(self) = 0;
    }
    /// <summary>
    /// Reads the contact-changed listener back from the handle. It is null until
    /// SetContactChangedListener has run.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.ContactChangedListener GetContactChangedListener(ContactChangedListenerRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.ContactChangedListener)handle.Target;
    }
    /// <summary>
    /// With no extra arguments, the format text is returned as is, so its braces are never parsed.
    /// For example, formatMessage("a{b}") returns "a{b}", while formatMessage("{0}", 5) goes
    /// through string.Format and returns "5". Passing an explicit null array makes arg.Length
    /// throw.
    /// </summary>
    internal static string formatMessage(string format, params object[] arg)
    {
        if (arg.Length < 1)
        {
            return format;
        }
        return string.Format(format, arg);
    }
    /// <summary>
    /// Unlike the conference handlers, this checks that a callback has been set and skips the call
    /// when none has. There is no try/catch, so an exception from onCanceled propagates.
    /// </summary>
    internal unsafe static void OnLogUploadCanceled(LogUploadClientCallback* self)
    {
        Logger.getInstance().debug("LogUploadClientCallback::onCanceled()", new object[]
        {
        });
        // The log-upload root sits 4 bytes into the callback object, the same offset as every
        // other root here. It is read twice: once for the null check and once for the call.
        LogUploadCallbackRoot* root = (LogUploadCallbackRoot*)unchecked((void*)((long)self + 4L));
        if (GetLogUploadCallback(root) != null)
        {
            ResolveLogUploadCallback(root).onCanceled();
        }
    }
    /// <summary>
    /// Same null-checked forwarding as OnLogUploadCanceled, calling onFinished.
    /// </summary>
    internal unsafe static void OnLogUploadFinished(LogUploadClientCallback* self)
    {
        Logger.getInstance().debug("LogUploadClientCallback::onFinished()", new object[]
        {
        });
        LogUploadCallbackRoot* root = (LogUploadCallbackRoot*)unchecked((void*)((long)self + 4L));
        if (GetLogUploadCallback(root) != null)
        {
            ResolveLogUploadCallback(root).onFinished();
        }
    }
    /// <summary>
    /// progress and total are passed to onProgress unchanged. Nothing is computed from them, and
    /// the debug line does not include them.
    /// </summary>
    internal unsafe static void OnLogUploadProgress(LogUploadClientCallback* self, int progress, int total)
    {
        Logger.getInstance().debug("LogUploadClientCallback::onProgress()", new object[]
        {
        });
        LogUploadCallbackRoot* root = (LogUploadCallbackRoot*)unchecked((void*)((long)self + 4L));
        if (GetLogUploadCallback(root) != null)
        {
            ResolveLogUploadCallback(root).onProgress(progress, total);
        }
    }
    /// <summary>
    /// Allocates the log-upload handle with a null target. The null checks in the OnLogUpload
    /// handlers rely on this starting value.
    /// </summary>
    [DebuggerStepThrough(), SecuritySafeCritical()]
    internal unsafe static LogUploadCallbackRoot* InitLogUploadCallbackRoot(LogUploadCallbackRoot* self)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)(self) = (int)handlePtr.ToPointer();
        return self;
    }
    /// <summary>
    /// Releases the log-upload handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static void FreeLogUploadCallbackRoot(LogUploadCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)(self) = 0;
    }
    /// <summary>
    /// Points the log-upload handle at the managed callback. From then on the OnLogUpload handlers
    /// stop skipping their calls.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static LogUploadCallbackRoot* SetLogUploadCallback(LogUploadCallbackRoot* self, vc_cli.LogUploadClient.Callback target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Returns the callback, or null before SetLogUploadCallback. The OnLogUpload handlers use this
    /// result only for their null test.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.LogUploadClient.Callback GetLogUploadCallback(LogUploadCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.LogUploadClient.Callback)handle.Target;
    }
    /// <summary>
    /// Reads the same slot and target as GetLogUploadCallback. The handlers call through this
    /// result after the null test has passed.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.LogUploadClient.Callback ResolveLogUploadCallback(LogUploadCallbackRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.LogUploadClient.Callback)handle.Target;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyLogUploadCallback as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteLogUploadCallback(LogUploadClientCallback* self, uint flags)
    {
        DestroyLogUploadCallback(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// The recorder handlers forward straight to the vc_cli.Recorder behind the RecorderRoot at
    /// offset 4. They do no logging, no null check and no exception handling.
    /// </summary>
    internal unsafe static void OnRecordingStarted(vc_cli.RecordListenerImpl* self)
    {
        GetRecorder((RecorderRoot*)(unchecked((void*)((long)self + 4L)))).onRecordingStarted();
    }
    /// <summary>
    /// fileName is passed on as the raw char* pointer and is not converted to a managed string
    /// here.
    /// </summary>
    internal unsafe static void OnRecordingCompleted(vc_cli.RecordListenerImpl* self, char* fileName)
    {
        GetRecorder((RecorderRoot*)(unchecked((void*)((long)self + 4L)))).onRecordingCompleted(fileName);
    }
    /// <summary>
    /// The unmanaged exception is passed by pointer. Its code can be read through
    /// GetRecorderErrorCode.
    /// </summary>
    internal unsafe static void OnRecordingError(vc_cli.RecordListenerImpl* self, vc.RecorderException* ex)
    {
        GetRecorder((RecorderRoot*)(unchecked((void*)((long)self + 4L)))).onRecordingError(ex);
    }
    /// <summary>
    /// The frame-size pointer, source type and mismatch flag are forwarded unchanged.
    /// </summary>
    internal unsafe static void OnRecordingVideoFrameChanged(vc_cli.RecordListenerImpl* self, vc.Recorder.EncodingAttribute.Size* frameSize, vc.Recorder.VideoSourceType videoSourceType, [MarshalAs(UnmanagedType.U1)] bool frameMismatch)
    {
        GetRecorder((RecorderRoot*)(unchecked((void*)((long)self + 4L)))).onRecordingVideoFrameChanged(frameSize, videoSourceType, frameMismatch);
    }
    /// <summary>
    /// Unlike the other Delete methods, the teardown step is FreeRecorderRoot on the root at offset
    /// 4, which releases the handle holding the Recorder. The memory is freed afterwards only when
    /// bit 0 of flags is set. For example, flags 1 releases the handle and frees the memory, while
    /// flags 0 only releases the handle.
    /// </summary>
    internal unsafe static void* DeleteRecordListener(vc_cli.RecordListenerImpl* self, uint flags)
    {
        FreeRecorderRoot((RecorderRoot*)(unchecked((void*)((long)self + 4L))));
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Releases only the recorder handle and leaves the object's memory in place. Each root must be
    /// released once, either here, through DeleteRecordListener or through FreeRecorderRoot, since
    /// a second release would read the 0 written by the first.
    /// </summary>
    internal unsafe static void DestroyRecordListener(vc_cli.RecordListenerImpl* self)
    {
        FreeRecorderRoot((RecorderRoot*)(unchecked((void*)((long)self + 4L))));
    }
    /// <summary>
    /// Unlike the other Init methods, this allocates the handle with its target already set, so the
    /// recorder has no separate Set step. The Recorder stays reachable through this handle until
    /// the root is released.
    /// </summary>
    internal unsafe static RecorderRoot* InitRecorderRoot(RecorderRoot* self, vc_cli.Recorder target)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(target);
        *(int*)(self) = (int)handlePtr.ToPointer();
        return self;
    }
    /// <summary>
    /// Releases the recorder handle and writes 0 into the slot.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static void FreeRecorderRoot(RecorderRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(int*)(self) = 0;
    }
    /// <summary>
    /// Returns the Recorder stored at initialization. Every recorder event handler calls through
    /// it.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.Recorder GetRecorder(RecorderRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.Recorder)handle.Target;
    }
    /// <summary>
    /// Reads the 32-bit int at byte offset 520 of the unmanaged exception object.
    /// GetQuestionnaireError reads the same offset of the questionnaire exception.
    /// </summary>
    internal unsafe static int GetRecorderErrorCode(vc.RecorderException* self)
    {
        return *(int*)(unchecked((void*)((long)self + 520L)));
    }
    /// <summary>
    /// Writes -1 into both 4-byte fields of the size, at offsets 0 and 4, and returns the same
    /// pointer.
    /// </summary>
    internal unsafe static vc.Recorder.EncodingAttribute.Size* InitFrameSize(vc.Recorder.EncodingAttribute.Size* self)
    {
        *(int*)(self) = -1;
        *(int*)(unchecked((void*)((long)self + 4L))) = -1;
        return self;
    }
    /// <summary>
    /// Fills the attribute as 4-byte fields: fileType's int value at offset 0 and audioBitRate at
    /// 4. Offsets 8, 12, 16 and 20 get -1, and 24 and 28 get 0. A single byte at 32 is set to 0,
    /// and 36 gets 0. Bytes 33 to 35 are not written. Offsets 12 and 8 receive -1 again at the end,
    /// leaving the same values.
    /// </summary>
    internal unsafe static vc.Recorder.EncodingAttribute* InitEncodingAttribute(vc.Recorder.EncodingAttribute* self, vc.Recorder.FileType fileType, int audioBitRate)
    {
        *(int*)(self) = (int)fileType;
        *(int*)(unchecked((void*)((long)self + 4L))) = audioBitRate;
        *(int*)(unchecked((void*)((long)self + 8L))) = -1;
        *(int*)(unchecked((void*)((long)self + 8L + 4L))) = -1;
        *(int*)(unchecked((void*)((long)self + 16L))) = -1;
        *(int*)(unchecked((void*)((long)self + 20L))) = -1;
        *(int*)(unchecked((void*)((long)self + 24L))) = 0;
        *(int*)(unchecked((void*)((long)self + 28L))) = 0;
        *(sbyte*)(unchecked((void*)((long)self + 32L))) = 0;
        *(int*)(unchecked((void*)((long)self + 36L))) = 0;
        *(int*)(unchecked((void*)((long)self + 12L))) = -1;
        *(int*)(unchecked((void*)((long)self + 8L))) = -1;
        return self;
    }
    /// <summary>
    /// Delegates to DestroyVCException on the exception viewed as its vc.VCException base.
    /// </summary>
    internal unsafe static void DestroyQuestionnaireException(vc.QuestionnaireClient.QuestionnaireClientException* self)
    {
        DestroyVCException((vc.VCException*)self);
    }
    /// <summary>
    /// Reads the int at byte offset 520 and casts it to QuestionnaireError. No range check is made,
    /// so a value without a named member comes back as a raw enum value.
    /// </summary>
    internal unsafe static vc.QuestionnaireClient.QuestionnaireError GetQuestionnaireError(vc.QuestionnaireClient.QuestionnaireClientException* self)
    {
        return (vc.QuestionnaireClient.QuestionnaireError)(*(int*)(unchecked((void*)((long)self + 520L))));
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyContactRequestCallback as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteContactRequestCallback(SessionContactRequestCallback* self, uint flags)
    {
        DestroyContactRequestCallback(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyUserNameCallback as the teardown call. For
    /// example, flags 1 tears down and frees the object, while flags 0 only tears it down and
    /// returns the still-valid pointer.
    /// </summary>
    internal unsafe static void* DeleteUserNameCallback(SessionGetUserNameCallback* self, uint flags)
    {
        DestroyUserNameCallback(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyUploadLogFileCallback as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteUploadLogFileCallback(SessionUploadLogFileCallback* self, uint flags)
    {
        DestroyUploadLogFileCallback(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyMessageHandler as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteMessageHandler(LocalMessageHandler* self, uint flags)
    {
        DestroyMessageHandler(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroySessionListener as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteSessionListener(VCSessionListener* self, uint flags)
    {
        DestroySessionListener(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Same teardown-then-maybe-free rule, with DestroyContactChangedListener as the teardown call.
    /// </summary>
    internal unsafe static void* DeleteContactChangedListener(VCContactChangedListener* self, uint flags)
    {
        DestroyContactChangedListener(self);
        if (unchecked((flags & 1U)) != 0)
        {
            delete(self);
        }
        return self;
    }
    /// <summary>
    /// Points the session-listener handle at the managed listener. The session handlers call
    /// through it with no null check of their own.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static SessionListenerRoot* SetSessionListener(SessionListenerRoot* self, vc_cli.SessionListener target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Retargets the contact-request callback handle. The slot must already hold a live handle
    /// value.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static ContactRequestCallbackRoot* SetContactRequestCallback(ContactRequestCallbackRoot* self, vc_cli.Session.ContactRequestCallback target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Retargets the user-name callback handle in the same way.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static UserNameCallbackRoot* SetUserNameCallback(UserNameCallbackRoot* self, vc_cli.Session.GetUserNameCallback target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Retargets the message-handler handle. GetMessageHandler and ResolveMessageHandler then
    /// return this object.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static MessageHandlerRoot* SetMessageHandler(MessageHandlerRoot* self, vc_cli.MessageHandler target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Returns the message handler, or null if SetMessageHandler has not run.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.MessageHandler GetMessageHandler(MessageHandlerRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.MessageHandler)handle.Target;
    }
    /// <summary>
    /// Reads the same slot and returns the same target as GetMessageHandler.
    /// </summary>
    [SecuritySafeCritical()]
    internal unsafe static vc_cli.MessageHandler ResolveMessageHandler(MessageHandlerRoot* self)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        return (vc_cli.MessageHandler)handle.Target;
    }
    /// <summary>
    /// Retargets the contact-changed handle that InitContactChangedListenerRoot allocated with a
    /// null target.
    /// </summary>
    [DebuggerStepThrough(), SecurityCritical()]
    internal unsafe static ContactChangedListenerRoot* SetContactChangedListener(ContactChangedListenerRoot* self, vc_cli.ContactChangedListener target)
    {
        IntPtr handlePtr = new IntPtr(*(int*)(self));
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// The session handlers follow the conference pattern. They log, forward to the listener
    /// obtained through GetSessionListener at offset 4, and on failure log the message and report
    /// INTERNAL_ERROR with CONTACT_ERROR_UNKNOWN through onError. An exception thrown by onError is
    /// not caught.
    /// </summary>
    internal unsafe static void OnAuthSuccess(VCSessionListener* self)
    {
        Logger.getInstance().debug("VCSessionListener::onAuthSuccess()", new object[]
        {
        });
        try
        {
            GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onAuthSuccess();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onAuthSuccess() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.SessionException error = new vc_cli.SessionException(vc_cli.SessionException.SessionError.INTERNAL_ERROR, vc_cli.SessionException.SessionDetailError.CONTACT_ERROR_UNKNOWN, "Error in onAuthSuccess() [" + ex.Message + "]");
            GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onError(error);
        }
    }
    /// <summary>
    /// Same pattern as OnAuthSuccess, forwarding to onLogin. A listener exception is reported
    /// through onError with "onLogin()" in its text.
    /// </summary>
    internal unsafe static void OnLogin(VCSessionListener* self)
    {
        Logger.getInstance().debug("VCSessionListener::onLogin()", new object[]
        {
        });
        try
        {
            GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onLogin();
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onLogin() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.SessionException error = new vc_cli.SessionException(vc_cli.SessionException.SessionError.INTERNAL_ERROR, vc_cli.SessionException.SessionDetailError.CONTACT_ERROR_UNKNOWN, "Error in onLogin() [" + ex.Message + "]");
            GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onError(error);
        }
    }
    /// <summary>
    /// Copies the NUL-terminated message into a managed string before the try. A failure in that
    /// copy is therefore not reported through onError.
    /// </summary>
    internal unsafe static void OnLogout(VCSessionListener* self, char* message)
    {
        Logger.getInstance().debug("VCSessionListener::onLogout()", new object[]
        {
        });
        string logoutMessage = new string(message);
        try
        {
            // The copied logoutMessage, not the raw pointer, is what the listener receives.
            GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onLogout(logoutMessage);
        }
        catch (Exception ex)
        {
            Logger.getInstance().error("Error in onLogout() [{0}]", new object[]
            {
                ex.Message
            });
            vc_cli.SessionException error = new vc_cli.SessionException(vc_cli.SessionException.SessionError.INTERNAL_ERROR, vc_cli.SessionException.SessionDetailError.CONTACT_ERROR_UNKNOWN, "Error in onLogout() [" + ex.Message + "]");
            // As in the other session handlers, this onError call runs outside any try.
            GetSessionListener((SessionListenerRoot*)(unchecked((void*)((long)self + 4L)))).onError(error);
        }
    }
}
