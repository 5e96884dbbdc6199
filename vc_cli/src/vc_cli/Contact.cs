using System;
using System.Collections.Generic;

namespace vc_cli
{
    /// <summary>
    /// <para>English:a content class for contact information management.</para>
    /// <para>Japanese:コンタクト情報を管理する内容クラス。</para>
    /// </summary>
	public class Contact : IDisposable
    {

        /// <summary>
        /// <para>English:contact states.</para>
        /// <para>Japanese:コンタクトの状態。</para>
        /// </summary>
        public enum State
	    {
            /// <summary>
            /// The numeric values do not follow declaration order, so convert by name, never by
            /// position. BOTH is 0, which makes it the default of an unset State.
            /// </summary>
            BOTH = 0, //!< <para>English:Interactive.</para><para>Japanese:相互。</para> 
            SUBSCRIBING = 3, //!< <para>English:Accept waiting.</para><para>Japanese:承諾待ち状態。</para> 
            SUBSCRIBED = 2, //!< <para>English:Preparing subscription.</para><para>Japanese:購読準備中。</para> 
            FROM = 1, //!< <para>English:Preparing subscription.</para><para>Japanese:購読準備中。</para> 
            TO = 4, //!< <para>English:Unapproved.</para><para>Japanese:未承認。</para> 
            REMOVE = 5, //!< <para>English:Disable.</para><para>Japanese:無効化。</para> 
	    }
	
	    private string jid;
	    private string cid;
	    private string name;
	    private string nameKana;
        private Session.PresenceStateType presenceType;
	    private Dictionary<string, string> extendedStatus;
	    private State state;

        /// <summary>
        /// <para>English:copy constructor.</para>
        /// <para>Japanese:コピーコンストラクタ。</para>
        /// </summary>
        /// <param name="contact"><para>English:contact</para><para>Japanese :contact</para></param>
        public Contact(Contact contact)
	    {
	        // Strings are shared, which does no harm since they are immutable. Throws
	        // NullReferenceException if contact or its extended status is null.
	        this.jid = contact.jid;
	        this.cid = contact.cid;
	        this.name = contact.name;
	        this.nameKana = contact.nameKana;
	        this.presenceType = contact.presenceType;

		    // The extended status is rebuilt rather than shared, so later edits to either
		    // contact's dictionary do not reach the other.
		    this.extendedStatus = new Dictionary<string, string>();
			
		    // Keys are already unique, so Add cannot throw here. The copy uses the default string
		    // comparer, whatever comparer the source dictionary had.
		    foreach (string key in contact.extendedStatus.Keys)
		    {
                string val = contact.extendedStatus[key];
                this.extendedStatus.Add(key, val);
            }

		    this.state = contact.state;
	    }

        /// <summary>
        /// <para>English:A constructor with a builder.</para>
        /// <para>Japanese:ビルダーを持つコンストラクタ。</para>
        /// </summary>
        /// <param name="builder"><para>Contact.Builder object.</para><para>Contact.Builder型オブジェクト。</para></param>
        public Contact(Builder builder)
	    {
	        // Copies the builder's fields, so the builder can be changed and reused after this
	        // without altering the contact built from it.
	        this.jid = builder.m_jid;
	        this.cid = builder.m_cid;
	        this.name = builder.m_name;
	        this.nameKana = builder.m_nameKana;
	        this.presenceType = builder.m_presenceType;

            Dictionary<string, string> cloned_extendedStatus = builder.m_extendedStatus;
            // A fresh dictionary keeps a later extendedStatus() call on the builder, which clears
            // its own dictionary first, from emptying this contact.
            this.extendedStatus = new Dictionary<string, string>();
            foreach (string key in cloned_extendedStatus.Keys)
            {
                string val = cloned_extendedStatus[key];
                this.extendedStatus.Add(key, val);
            }
            // State is copied last, but no step depends on the order of these assignments.
            this.state = builder.m_state;
	    }

        /// <summary>
        /// <para>English:Acquisition of JID.</para>
        /// <para>Japanese:JID取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:JID string.</para>
        /// <para>Japanese:JIDの文字列。</para>
        /// </returns>
        public string getJid()
            {
                return jid;
            }

        /// <summary>
        /// <para>English:Acquisition of CID.</para>
        /// <para>Japanese:CID取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:CID string.</para>
        /// <para>Japanese:CIDの文字列。</para>
        /// </returns>
        public string getCid()
            {
                return cid;
            }

        /// <summary>
        /// <para>English:Acquisition of name.</para>
        /// <para>Japanese:名前取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:Name string.</para>
        /// <para>Japanese:名前の文字列。</para>
        /// </returns>
        public string getName()
            {
                return name;
            }
	
        /// <summary>
        /// <para>English:Acquisition of phonetic name.</para>
        /// <para>Japanese:ふりがな取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:Phonetic name string.</para>
        /// <para>Japanese:ふりがなの文字列。</para>
        /// </returns>
        public string getNameKana()
            {
                return nameKana;
            }

        /// <summary>
        /// <para>English:Acquisition of presence information.</para>
        /// <para>Japanese: 存在情報を取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:Presence information.</para>
        /// <para>Japanese:在情報列挙型オブジェクト。</para>
        /// </returns>
        public Session.PresenceStateType getPresenceType()
            {
                return presenceType;
            }

        /// <summary>
        /// <para>English:Acquisition of expansion status.</para>
        /// <para>Japanese:拡張ステータスを取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:Expanded status.</para>
        /// <para>Japanese:拡張ステータス。</para>
        /// </returns>
        public Dictionary<string, string> getExtendedStatus()
            {
                // Returns the live dictionary, not a copy, so a caller that changes it changes
                // this contact.
                return extendedStatus;
            }

        /// <summary>
        /// <para>English:Getting Information States.</para>
        /// <para>Japanese:情報状態取得。</para>
        /// </summary>
        /// <returns>
        /// <para>English:Information state enumerated type object.</para>
        /// <para>Japanese:情報状態の列挙型オブジェクト。</para>
        /// </returns>
        public State getState()
            {
                return state;
            }

        #region IDisposable_pattern
        /// <summary>
        /// <para>English:[Since VCSDK version 1.0.6505.40393]Method of object release.</para>
        /// <para>Japanese:オブジェクト解放のメソッド。</para>
        /// </summary>
        /// <param name="disposing"><para>English:Flag of explicit disposal or implicit disposal.</para><para>Japanese:明示的な開放か暗黙的な開放かのフラグ。</para></param>
        protected virtual void Dispose(bool disposing)
        {

        }
        /// <summary>
        /// <para>English:[Since VCSDK version 1.0.6505.40393]Method to release object explicitly.</para>
        /// <para>Japanese:オブジェクトの明示的な開放メソッド。</para>
        /// </summary>
        public void Dispose()
        {
            // Contact holds no native resource and declares no finalizer. Dispose only runs the
            // empty Dispose(bool) hook, which subclasses may override.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// <para>English:A Class that represents the state of contacts.</para>
        /// <para>Japanese:コンタクトの状態を表現するクラス。</para>
        /// </summary>
        public class Builder : IDisposable
        {
            /// <summary>
            /// Internal so the Contact constructor can read the builder's fields directly without
            /// getters.
            /// </summary>
            internal string m_jid;
            internal string m_cid;
            internal string m_name;
            internal string m_nameKana;
            internal Session.PresenceStateType m_presenceType;
            internal Dictionary<string, string> m_extendedStatus;
            internal State m_state;

            /// <summary>
            /// <para>English:A constructor with a builder.</para>
            /// <para>Japanese:ビルダーを持つコンストラクタ。</para>
            /// </summary>
            /// <param name="builder"><para>Contact.Builder object.</para><para>Contact.Builder型オブジェクト。</para></param>
            public Builder(Builder builder)
            {

                // Copies another builder. The dictionary is rebuilt, so clearing either builder's
                // extended status leaves the other's intact.
                this.m_jid = builder.m_jid;
                this.m_cid = builder.m_cid;
                this.m_name = builder.m_name;
                this.m_nameKana = builder.m_nameKana;
                this.m_presenceType = builder.m_presenceType;

                Dictionary<string, string> cloned_extendedStatus = builder.m_extendedStatus;
                this.m_extendedStatus = new Dictionary<string, string>();
                foreach (string key in cloned_extendedStatus.Keys)
                {
                    string val = cloned_extendedStatus[key];
                    this.m_extendedStatus.Add(key, val);
                }
                this.m_state = builder.m_state;
            }

            /// <summary>
            /// <para>English:A constructor with a builder.</para>
            /// <para>Japanese:ビルダーを持つコンストラクタ。</para>
            /// </summary>
            /// <param name="contact">
            /// <para>English:Contact.</para>
            /// <para>Japanese:コンタクト。</para>
            /// </param>
            public Builder(Contact contact)
            {

                // getExtendedStatus returns the contact's live dictionary. Copying it here keeps a
                // later extendedStatus() call, which clears first, from wiping the contact's
                // entries.
                this.m_jid = contact.getJid();
                this.m_cid = contact.getCid();
                this.m_name = contact.getName();
                this.m_nameKana = contact.getNameKana();
                this.m_presenceType = contact.getPresenceType();

                Dictionary<string, string> cloned_extendedStatus = contact.getExtendedStatus();
                this.m_extendedStatus = new Dictionary<string, string>();
                foreach (string key in cloned_extendedStatus.Keys)
                {
                    string val = cloned_extendedStatus[key];
                    this.m_extendedStatus.Add(key, val);
                }
                this.m_state = contact.getState();
            }

            /// <summary>
            /// <para>English:Specified jid.</para>
            /// <para>Japanese:指定したjid。</para>
            /// </summary>
            /// <param name="jid">
            /// <para>English:jid.</para>
            /// <para>Japanese:jid。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder jid(string jid)
            {
                this.m_jid = jid;
                return this;
            }

            /// <summary>
            /// <para>English:Specified cid.</para>
            /// <para>Japanese:指定したcid。</para>
            /// </summary>
            /// <param name="cid">
            /// <para>English:cid.</para>
            /// <para>Japanese:cid。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder cid(string cid)
            {
                this.m_cid = cid;
                return this;
            }

            /// <summary>
            /// <para>English:Specified name.</para>
            /// <para>Japanese:指定した名前。</para>
            /// </summary>
            /// <param name="name">
            /// <para>English:Name.</para>
            /// <para>Japanese:名前。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder name(string name)
            {
                this.m_name = name;
                return this;
            }

            /// <summary>
            /// <para>English:Specified name kana.</para>
            /// <para>Japanese:指定したふりがな。</para>
            /// </summary>
            /// <param name="nameKana">
            /// <para>English:Name kana.</para>
            /// <para>Japanese:ふりがな。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder nameKana(string nameKana)
            {
                this.m_nameKana = nameKana;
                return this;
            }

            /// <summary>
            /// <para>English:Specify a presence type.</para>
            /// <para>Japanese:指定した存在情報。</para>
            /// </summary>
            /// <param name="presenceType">
            /// <para>English:Presence information.</para>
            /// <para>Japanese:存在情報。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder presenceStateType(Session.PresenceStateType presenceType)
            {
                this.m_presenceType = presenceType;
                return this;
            }

            /// <summary>
            /// <para>English:Specified extension status.</para>
            /// <para>Japanese:指定した拡張ステータス。</para>
            /// </summary>
            /// <param name="extendedStatus">
            /// <para>English:Extended status.</para>
            /// <para>Japanese:拡張ステータス。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder extendedStatus(Dictionary<string, string> extendedStatus)
            {
                // Replaces the previous entries rather than merging with them. A null argument
                // throws only after this Clear, so the builder is left with no entries.
                this.m_extendedStatus.Clear();

                foreach (string key in extendedStatus.Keys)
                {
                    string val = extendedStatus[key];
                    this.m_extendedStatus.Add(key, val);
                }
                return this;
            }

            /// <summary>
            /// <para>English:Specified state.</para>
            /// <para>Japanese:指定した状態。</para>
            /// </summary>
            /// <param name="state">
            /// <para>English:State.</para>
            /// <para>Japanese:状態。</para>
            /// </param>
            /// <returns>
            /// <para>English:Contact.Builder.</para>
            /// <para>Japanese:Contact.Builder 。</para>
            /// </returns>
            public Builder state(State state)
            {
                this.m_state = state;
                return this;
            }

            /// <summary>
            /// Every string starts empty rather than null, so a contact built without setters
            /// returns no null strings unless a setter was given null.
            /// </summary>
            public Builder()
            {

                this.m_jid = "";
                this.m_cid = "";
                this.m_name = "";
                this.m_nameKana = "";
                // With no setters called, a built contact is OFFLINE with state BOTH and an empty
                // extended status.
                this.m_presenceType = Session.PresenceStateType.OFFLINE;
                this.m_extendedStatus = new Dictionary<string, string>();
                this.m_state = State.BOTH;
            }

            #region IDisposable_pattern
            /// <summary>
            /// <para>English:[Since VCSDK version 1.0.6565.29152]Method to release an object.</para>
            /// <para>Japanese:[VCSDK Version1.0.6565.29152以降]オブジェクト解放のメソッド。</para>
            /// </summary>
            /// <param name="disposing">
            /// <para>English:Flag of explicit disposal or implicit disposal.</para>
            /// <para>Japanese:明示的な開放か暗黙的な開放かのフラグ。</para></param>
            protected virtual void Dispose(bool disposing)
            {

            }
            /// <summary>
            /// <para>English:[Since VCSDK version 1.0.6565.29152]Method to release object explicitly.</para>
            /// <para>Japanese:[VCSDK Version1.0.6565.29152以降]オブジェクトの明示的な開放メソッド。</para>
            /// </summary>
            public void Dispose()
            {
                // The builder holds no native resource. This only runs the empty Dispose(bool)
                // hook and suppresses finalization.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }


	}
} //namespace vc_cli
