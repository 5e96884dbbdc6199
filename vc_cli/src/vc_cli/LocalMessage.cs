/*
 * Stores a protocol string and a JSON body given through the two setters, and returns them
 * unchanged from the virtual getters.
 */
using System;

namespace vc_cli
{
    class LocalMessage : Message
    {
        string m_strVer;
        string m_strProtocol;
        JSONObject m_jsonObject;

        public void SetProtocol(string protocol)
        {
            m_strProtocol = protocol;
        }

        public void SetBody(JSONObject json)
        {
            m_jsonObject = json;
        }

        public virtual String getProtocol()
        {
            return m_strProtocol;
        }

        public virtual JSONObject getBody()
        {
            return m_jsonObject;
        }
    }
}
