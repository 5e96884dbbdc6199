using vc_cli;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// ゲスト・コンシェルジュ間のダイレクトメッセージ。本文はJSONで、次のキーを持つ。
    /// "from": 送信者のcontactid、"type": "call"(依頼) / "response"(応答) / "cancel"(取り消し) /
    /// その他の通知("join", "join_response", "device_info", "start_holding" 等)、
    /// "request_type": "skill" / "appoint" / "join_invitation"、"skill": スキル名、"response": "accept" / "reject"。
    /// 受信側ではAppContextのメッセージハンドラがこの本文を SDKReceived* イベントに読み戻す。
    /// </summary>
    public class DirectMessage : Message
    {
        /// <summary>メッセージのプロトコル名</summary>
        public const string PROTOCOL = "concierge";

        public const string KEY_FROM = "from";
        public const string KEY_TYPE = "type";
        public const string KEY_REQUEST_TYPE = "request_type";
        public const string KEY_SKILL = "skill";
        public const string KEY_RESPONSE = "response";
        /// <summary>参加応答で会議中のゲストのcontactid</summary>
        public const string KEY_GUEST = "guest";

        private readonly JSONObject body = new JSONObject();

        private DirectMessage(string from, string type)
        {
            // A null sender is sent as empty text, so "from" is present in every message.
            body.put(KEY_FROM, from ?? "");
            body.put(KEY_TYPE, type);
        }

        /// <summary>
        /// 依頼・応答・取り消しのメッセージを作る。
        /// </summary>
        /// <param name="from">自分のcontactid</param>
        /// <param name="requestType">依頼種別</param>
        /// <param name="skill">スキル（nullは空文字）</param>
        /// <param name="type">"call" / "response" / "cancel"</param>
        /// <param name="response">"accept" / "reject"（応答以外は空文字）</param>
        public static DirectMessage createResponse(string from, string requestType, SkillInfo skill, string type, string response)
        {
            DirectMessage message = new DirectMessage(from, type);
            // All three keys are always put, with empty text when unused, so every message of this
            // kind has the same keys.
            message.put(KEY_REQUEST_TYPE, requestType ?? "");
            // Only the skill's name is sent. A missing skill or name gives empty text.
            message.put(KEY_SKILL, (skill == null || skill.Name == null) ? "" : skill.Name);
            message.put(KEY_RESPONSE, response ?? "");
            return message;
        }

        /// <summary>
        /// 依頼・応答以外の通知メッセージを作る（"join" 等）。値は put で足す。
        /// </summary>
        public static DirectMessage createOther(string from, string type)
        {
            return new DirectMessage(from, type);
        }

        /// <summary>
        /// 参加("join")への応答を作る。相手はこのスキルと会議中のゲストで参加する。
        /// </summary>
        public static DirectMessage createJoinResponse(string from, SkillInfo skill, string guestContactId)
        {
            return createOther(from, "join_response")
                .put(KEY_SKILL, (skill == null || skill.Name == null) ? "" : skill.Name)
                .put(KEY_GUEST, guestContactId ?? "");
        }

        /// <summary>
        /// 本文に文字列の値を足す。
        /// </summary>
        public DirectMessage put(string key, string value)
        {
            // Returns the message so that calls can be chained, as createJoinResponse does.
            body.put(key, value);
            return this;
        }

        /// <summary>
        /// Every message of this class carries the same protocol name.
        /// </summary>
        public string getProtocol()
        {
            return PROTOCOL;
        }

        public JSONObject getBody()
        {
            return body;
        }
    }
}
