/*
 * Wraps native vc client objects in managed classes. Each client class holds a raw pointer to its
 * native object and clears it through a null-checked release path that Dispose reaches. Each
 * client also nests an exception type that carries its own error enum. LogUploadClient creates
 * both a native client and a native callback object in its constructor; upload hands the managed
 * callback and a marshalled array of path strings to native code and frees the strings afterwards,
 * so the expected order is construct, upload, then Dispose. QuestionnaireClient and
 * StaticAnalysisGenericClient only store a pointer they are given, and the listener interfaces and
 * enums describe the events and values passed to callers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using vc;

namespace vc_cli
{
    public partial class InformationURIClient : IDisposable
    {
        /// <summary>
        /// Owned pointer to the native client; it is null once released, and that null is what
        /// stops a second release from destroying it again.
        /// </summary>
        private unsafe global::vc.InformationURIClient* m_vcInformationURIClient;

        private void Release() => ReleaseUnmanagedResources();

        /// <summary>
        /// Destroys the native client once; a second call finds the pointer cleared.
        /// </summary>
        private unsafe void ReleaseUnmanagedResources()
        {
            if (null != m_vcInformationURIClient)
            {
                // The same Client.destroy call frees the InformationURI, LogUpload and
                // StatusLogURI pointers in this file.
                global::vc.Client.destroy(m_vcInformationURIClient);
                m_vcInformationURIClient = null;
            }
        }

        /// <summary>
        /// Both branches below run the same cleanup, so the disposing flag does not change what
        /// gets released.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                ReleaseUnmanagedResources();
            else
                ReleaseUnmanagedResources();
        }

        public void Dispose()
        {
            Dispose(true);
            // Runs after cleanup so the runtime is told not to finalize an object whose native
            // pointer is already cleared.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Carries an InformationURIError alongside the message passed to VCException; getError
        /// returns the stored code.
        /// </summary>
        public class InformationURIClientException : VCException
        {
            private InformationURIClient.InformationURIError error;

            public InformationURIClientException(InformationURIClient.InformationURIError error, string detailMessage)
              : base(detailMessage)
            {
                // stored turns true only once the error code is in place. If the try block does not
                // finish, the finally calls base.Dispose(true) before the exception leaves the
                // constructor.
                bool stored = false;
                try
                {
                    this.error = error;
                    stored = true;
                }
                finally
                {
                    if (!stored)
                        base.Dispose(true);
                }
            }

            public InformationURIClient.InformationURIError getError() => this.error;
        }

        /// <summary>
        /// Values are implicit, 0 for TIME_OUT through 12 for AUTH_ERROR_UNSUPPORTED_GRANT_TYPE,
        /// and the same names have other numbers in the sibling error enums.
        /// </summary>
        public enum InformationURIError
        {
            TIME_OUT,
            NETWORK_ERROR,
            INVALID_RESPONSE,
            INVALID_REQUEST,
            INVALID_TOKEN,
            INSUFFICIENT_SCOPE,
            AUTH_ERROR_UNKNOWN,
            AUTH_ERROR_INVALID_REQUEST,
            AUTH_ERROR_INVALID_CLIENT,
            AUTH_ERROR_INVALID_GRANT,
            AUTH_ERROR_UNAUTHORIZED_CLIENT,
            AUTH_ERROR_INVALID_SCOPE,
            AUTH_ERROR_UNSUPPORTED_GRANT_TYPE,
        }
    }
}

namespace vc_cli
{
    public partial class LogUploadClient : IDisposable
    {
        /// <summary>
        /// Native upload client; it is destroyed and nulled in ReleaseUnmanagedResources.
        /// </summary>
        private unsafe global::vc.LogUploadClient* m_vcLogUploadClient;
        /// <summary>
        /// Native callback object created beside the client and deleted before it when released.
        /// </summary>
        private unsafe LogUploadClientCallback* m_logUploadCallback;

        private void Release() => ReleaseUnmanagedResources();

        /// <summary>
        /// <para>English:Creates a client that uploads log files for the user of the token.</para>
        /// <para>Japanese:トークンのユーザーのログファイルを送信するクライアントを作成。</para>
        /// </summary>
        public unsafe LogUploadClient(AuthToken authToken, HttpProxySetting proxySetting)
        {
            // Strings are pinned only for the create call. A null access token is replaced by an
            // empty string; with no proxy setting the host is empty, the port 0 and the enabled
            // flag false. A non-null setting whose getHost returns null pins as a null pointer.
            fixed (char* token = authToken.getAccessToken() ?? "")
            fixed (char* host = proxySetting == null ? "" : proxySetting.getHost())
            {
                m_vcLogUploadClient = global::vc.LogUploadClient.create(token, host, proxySetting == null ? 0 : proxySetting.getPort(), proxySetting != null && proxySetting.isEnabled());
            }
            // The callback object is created after the client, so a create that throws leaves
            // m_logUploadCallback null.
            m_logUploadCallback = Module1.vcc_createLogUploadCallback();
        }

        /// <summary>
        /// <para>English:Uploads the files; the callback is told the progress, then finished or the error.</para>
        /// <para>Japanese:ファイルを送信する。進捗、完了またはエラーをコールバックに通知。</para>
        /// </summary>
        public unsafe void upload(string[] filePaths, LogUploadClient.Callback callback)
        {
            // The managed callback is attached, at the address 4 bytes past m_logUploadCallback
            // cast to LogUploadCallbackRoot*, before upload starts, so it is in place for any
            // report the native call makes.
            Module1.SetLogUploadCallback((LogUploadCallbackRoot*)((byte*)m_logUploadCallback + 4), callback);
            // Builds a native array of native strings from filePaths; FreeStrings below must
            // receive the same count that was allocated.
            char** paths = Module1.AllocStrings(filePaths);
            try
            {
                // The native call gets the path array, its length and the same callback object
                // that was just wired to the managed callback.
                global::vc.LogUploadClient.upload(m_vcLogUploadClient, paths, filePaths.Length, m_logUploadCallback);
            }
            finally
            {
                // In finally so the native string array is freed even when upload throws.
                Module1.FreeStrings(paths, filePaths.Length);
            }
        }

        private unsafe void ReleaseUnmanagedResources()
        {
            // The callback is deleted before the client is destroyed, and each pointer is cleared
            // so a repeated call skips it.
            if (null != m_logUploadCallback)
            {
                Module1.DeleteLogUploadCallback(m_logUploadCallback, 1);
                m_logUploadCallback = null;
            }
            if (null != m_vcLogUploadClient)
            {
                global::vc.Client.destroy(m_vcLogUploadClient);
                m_vcLogUploadClient = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Release() only forwards to ReleaseUnmanagedResources(), so both branches end in
            // the same cleanup.
            if (disposing)
                Release();
            else
                ReleaseUnmanagedResources();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Receives upload events; onProgress gives the progress value and the total it is measured
        /// against, for example 3 and 10.
        /// </summary>
        public interface Callback
        {
            void onCanceled();

            void onError(LogUploadClient.LogUploadClientException exception);

            void onFinished();

            void onProgress(int progress, int total);
        }

        public class LogUploadClientException : VCException
        {
            private LogUploadClient.LogUploadError error;

            /// <summary>
            /// Uses the same guarded store as the other client exceptions, and getError returns the
            /// stored LogUploadError.
            /// </summary>
            public LogUploadClientException(LogUploadClient.LogUploadError error, string detailMessage)
              : base(detailMessage)
            {
                bool stored = false;
                try
                {
                    this.error = error;
                    stored = true;
                }
                finally
                {
                    if (!stored)
                        base.Dispose(true);
                }
            }

            public LogUploadClient.LogUploadError getError() => this.error;
        }

        /// <summary>
        /// Declared order differs from numeric order: TIME_OUT 0, NETWORK_ERROR 1, INVALID_RESPONSE
        /// 2, UPLOAD_FAILED 3, INVALID_REQUEST 4, and the implicit values go on from 4, so
        /// INVALID_TOKEN is 5 and AUTH_ERROR_UNSUPPORTED_GRANT_TYPE is 13. Casting 2 to this type
        /// therefore yields INVALID_RESPONSE.
        /// </summary>
        public enum LogUploadError
        {
            TIME_OUT,
            NETWORK_ERROR,
            UPLOAD_FAILED = 3,
            INVALID_RESPONSE = 2,
            INVALID_REQUEST = 4,
            INVALID_TOKEN,
            INSUFFICIENT_SCOPE,
            AUTH_ERROR_UNKNOWN,
            AUTH_ERROR_INVALID_REQUEST,
            AUTH_ERROR_INVALID_CLIENT,
            AUTH_ERROR_INVALID_GRANT,
            AUTH_ERROR_UNAUTHORIZED_CLIENT,
            AUTH_ERROR_INVALID_SCOPE,
            AUTH_ERROR_UNSUPPORTED_GRANT_TYPE,
        }
    }
}

namespace vc_cli
{
    /// <summary>
    /// Stores a native pointer supplied by the caller; Release and Dispose(bool) are empty, so
    /// disposing neither destroys nor clears that pointer.
    /// </summary>
    public class QuestionnaireClient : IDisposable
    {
        private unsafe global::vc.QuestionnaireClient* m_vcQuestionnaireClient;

        public unsafe QuestionnaireClient(global::vc.QuestionnaireClient* client) => this.m_vcQuestionnaireClient = client;

        private void Release()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Plain key and value pair; neither string is checked for null.
        /// </summary>
        public class QuestionnaireParameter
        {
            public string key;
            public string value;

            public QuestionnaireParameter(string key, string value) : base()
            {
                this.key = key;
                this.value = value;
            }
        }

        /// <summary>
        /// Pairs a question id with its answer text; neither string is checked for null.
        /// </summary>
        public class QuestionnaireAnswer
        {
            public string id;
            public string answer;

            public QuestionnaireAnswer(string id, string answer) : base()
            {
                this.id = id;
                this.answer = answer;
            }
        }

        /// <summary>
        /// Carries a QuestionnaireError with the message; getError returns it unchanged.
        /// </summary>
        public class QuestionnaireClientException : VCException
        {
            private QuestionnaireClient.QuestionnaireError error;

            public QuestionnaireClientException(QuestionnaireClient.QuestionnaireError error, string detailMessage)
              : base(detailMessage)
            {
                bool stored = false;
                try
                {
                    this.error = error;
                    stored = true;
                }
                finally
                {
                    if (!stored)
                        base.Dispose(true);
                }
            }

            public QuestionnaireClient.QuestionnaireError getError() => this.error;
        }

        /// <summary>
        /// INTERNAL_ERROR takes 6, so AUTH_ERROR_UNKNOWN is 7 here but 6 in InformationURIError;
        /// values cannot be cast between these enums by number.
        /// </summary>
        public enum QuestionnaireError
        {
            TIME_OUT,
            NETWORK_ERROR,
            INVALID_RESPONSE,
            INVALID_REQUEST,
            INVALID_TOKEN,
            INSUFFICIENT_SCOPE,
            INTERNAL_ERROR,
            AUTH_ERROR_UNKNOWN,
            AUTH_ERROR_INVALID_REQUEST,
            AUTH_ERROR_INVALID_CLIENT,
            AUTH_ERROR_INVALID_GRANT,
            AUTH_ERROR_UNAUTHORIZED_CLIENT,
            AUTH_ERROR_INVALID_SCOPE,
            AUTH_ERROR_UNSUPPORTED_GRANT_TYPE,
        }
    }
}

namespace vc_cli
{
    /// <summary>
    /// Like QuestionnaireClient, it keeps a caller-supplied pointer that Dispose never destroys or
    /// clears, because Release is empty.
    /// </summary>
    public class StaticAnalysisGenericClient : IDisposable
    {
        private unsafe global::vc.StaticAnalysisGenericClient* m_vcStaticAnalysisGenericClient;

        public unsafe StaticAnalysisGenericClient(
          global::vc.StaticAnalysisGenericClient* client)
        {
            this.m_vcStaticAnalysisGenericClient = client;
        }

        private void Release()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                Release();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Carries a StaticAnalysisGenericError with the message; getError returns it.
        /// </summary>
        public class StaticAnalysisGenericClientException : VCException
        {
            private StaticAnalysisGenericClient.StaticAnalysisGenericError error;

            public StaticAnalysisGenericClientException(
              StaticAnalysisGenericClient.StaticAnalysisGenericError error,
              string detailMessage)
              : base(detailMessage)
            {
                bool stored = false;
                try
                {
                    this.error = error;
                    stored = true;
                }
                finally
                {
                    if (!stored)
                        base.Dispose(true);
                }
            }

            public StaticAnalysisGenericClient.StaticAnalysisGenericError getError() => this.error;
        }

        /// <summary>
        /// Same names and numbering as QuestionnaireError, 0 through 13.
        /// </summary>
        public enum StaticAnalysisGenericError
        {
            TIME_OUT,
            NETWORK_ERROR,
            INVALID_RESPONSE,
            INVALID_REQUEST,
            INVALID_TOKEN,
            INSUFFICIENT_SCOPE,
            INTERNAL_ERROR,
            AUTH_ERROR_UNKNOWN,
            AUTH_ERROR_INVALID_REQUEST,
            AUTH_ERROR_INVALID_CLIENT,
            AUTH_ERROR_INVALID_GRANT,
            AUTH_ERROR_UNAUTHORIZED_CLIENT,
            AUTH_ERROR_INVALID_SCOPE,
            AUTH_ERROR_UNSUPPORTED_GRANT_TYPE,
        }
    }
}

namespace vc_cli
{
    public partial class StatusLogURIClient : IDisposable
    {
        /// <summary>
        /// Owned native pointer, destroyed and nulled by ReleaseUnmanagedResources in the same way
        /// as the other owned clients.
        /// </summary>
        private unsafe global::vc.StatusLogURIClient* m_vcStatusLogURIClient;

        private void Release() => ReleaseUnmanagedResources();

        private unsafe void ReleaseUnmanagedResources()
        {
            if (null != m_vcStatusLogURIClient)
            {
                global::vc.Client.destroy(m_vcStatusLogURIClient);
                m_vcStatusLogURIClient = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                ReleaseUnmanagedResources();
            else
                ReleaseUnmanagedResources();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Carries a StatusLogURIError with the message; getError returns it.
        /// </summary>
        public class StatusLogURIClientException : VCException
        {
            private StatusLogURIClient.StatusLogURIError error;

            public StatusLogURIClientException(StatusLogURIClient.StatusLogURIError error, string detailMessage)
              : base(detailMessage)
            {
                bool stored = false;
                try
                {
                    this.error = error;
                    stored = true;
                }
                finally
                {
                    if (!stored)
                        base.Dispose(true);
                }
            }

            public StatusLogURIClient.StatusLogURIError getError() => this.error;
        }

        /// <summary>
        /// UNKNOWN_ERROR is 0 and STATUS_LOG_ERROR_JSON is 1, which shifts the rest by two, so
        /// TIME_OUT is 2 and AUTH_ERROR_UNSUPPORTED_GRANT_TYPE is 14.
        /// </summary>
        public enum StatusLogURIError
        {
            UNKNOWN_ERROR,
            STATUS_LOG_ERROR_JSON,
            TIME_OUT,
            NETWORK_ERROR,
            INVALID_RESPONSE,
            INVALID_REQUEST,
            INVALID_TOKEN,
            INSUFFICIENT_SCOPE,
            AUTH_ERROR_UNKNOWN,
            AUTH_ERROR_INVALID_REQUEST,
            AUTH_ERROR_INVALID_CLIENT,
            AUTH_ERROR_INVALID_GRANT,
            AUTH_ERROR_UNAUTHORIZED_CLIENT,
            AUTH_ERROR_INVALID_SCOPE,
            AUTH_ERROR_UNSUPPORTED_GRANT_TYPE,
        }
    }
}

namespace vc_cli
{
    /// <summary>
    /// There is no member for 0, so default(ButtonId) is an unnamed value.
    /// </summary>
    public enum ButtonId
    {
        LEFT = 1,
        RIGHT = 2,
    }
}

namespace vc_cli
{
    /// <summary>
    /// Conference events delivered to the application; onParticipantClicked reports the participant
    /// id, media type, ButtonId and a count.
    /// </summary>
    public interface ConferenceListener
    {
        void onInviteTrying();

        void onInviting();

        void onInviteCancelled();

        /// <summary>
        /// The bool parameters marked U1 marshal as one-byte values.
        /// </summary>
        void onRinging(Contact contact, [MarshalAs(UnmanagedType.U1)] bool isPrivate);

        void onRoomCreated();

        void onAccepted(Contact contact);

        void onRejected(Contact contact);

        void onJoinAccepted(string confId);

        void onConferenceActive([MarshalAs(UnmanagedType.U1)] bool isPrivate, string confId);

        void onLeaving();

        void onConferenceEnded();

        void onConferenceError(ConferenceException error);

        void onShare([MarshalAs(UnmanagedType.U1)] bool isAdding);

        /// <summary>
        /// Passes code and count as unsigned 32-bit values.
        /// </summary>
        void onKeyNotice(uint code, uint count);

        void onParticipantClicked(string cid, MediaType media_type, ButtonId buttonId, uint count);
    }
}

namespace vc_cli
{
    public interface ContactChangedListener
    {
        void onContactPresenceChange(Contact contact);

        /// <summary>
        /// Reason tells which list change happened for the contact.
        /// </summary>
        void onContactListChange(Contact contact, ContactChangedListener.Reason reason);

        /// <summary>
        /// Numbers do not follow declaration order: ADDED 0, FROM 1, RECEIVED_REQUEST 2, REMOVED 3,
        /// SENT_REQUEST 4, TO 5.
        /// </summary>
        public enum Reason
        {
            ADDED,
            FROM,
            REMOVED = 3,
            RECEIVED_REQUEST = 2,
            SENT_REQUEST = 4,
            TO = 5,
        }
    }
}

namespace vc_cli
{
    public enum MediaType
    {
        VIDEO,
        AUDIO,
        APPLICATION,
    }
}

namespace vc_cli
{
    /// <summary>
    /// A message is identified by its protocol string and carries a JSONObject body.
    /// </summary>
    public interface Message
    {
        string getProtocol();

        JSONObject getBody();
    }
}

namespace vc_cli
{
    public interface MessageHandler
    {
        string getProtocol();

        /// <summary>
        /// Receives the sender and the message; getProtocol returns the protocol string the handler
        /// declares.
        /// </summary>
        void onMessage(string from, Message message);
    }
}

namespace vc_cli
{
    public interface RecordListener
    {
        void onRecordingStarted();

        void onRecordingCompleted(string fileName);

        /// <summary>
        /// Recording failures arrive as a RecorderException rather than being thrown.
        /// </summary>
        void onRecordingError(RecorderException error);

        /// <summary>
        /// Reports the new frame size and source type; the U1 bool marshals as one byte.
        /// </summary>
        void onRecordingVideoFrameChanged(
          EncodingAttribute.Size frameSize,
          VideoSourceType videoSourceType,
          [MarshalAs(UnmanagedType.U1)] bool frameMismatch);
    }
}

namespace vc_cli
{
    /// <summary>
    /// Implicit values: WMA 0, WMV 1, AAC 2, MP4 3.
    /// </summary>
    public enum RecorderFileType
    {
        WMA,
        WMV,
        AAC,
        MP4,
    }
}

namespace vc_cli
{
    /// <summary>
    /// Bit flags that combine with bitwise OR: MixedAudio is 3, MixedVideo is 24 and CONFERENCE is
    /// 27, while value 4 has no member. For example, CONFERENCE &amp; Camera gives 8, so a check
    /// for the camera flag succeeds on a conference source.
    /// </summary>
    [Flags]
    public enum RecorderSourceType
    {
        Microphone = 1,
        OtherAudio = 2,
        MixedAudio = Microphone | OtherAudio,
        Camera = 8,
        OtherVideo = 16,
        MixedVideo = Camera | OtherVideo,
        /// <summary>
        /// The whole conference: every audio and every video source.
        /// </summary>
        CONFERENCE = MixedAudio | MixedVideo,
    }
}

namespace vc_cli
{
    public enum RecordingLayout
    {
        PinP,
        PandP,
    }
}

namespace vc_cli
{
    /// <summary>
    /// Session events: authentication success, login, logout with a message, and errors delivered
    /// as a SessionException.
    /// </summary>
    public interface SessionListener
    {
        void onAuthSuccess();

        void onLogin();

        void onLogout(string message);

        void onError(SessionException error);
    }
}

namespace vc_cli
{
    /// <summary>
    /// Implicit values 0 through 3, with Normal as the default.
    /// </summary>
    public enum VideoSourceType
    {
        Normal,
        ThetaDualFisheye,
        ThetaEquirectangular,
        Auto,
    }
}
