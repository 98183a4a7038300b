using System.Collections.Generic;
using System.Text;

namespace BelleNex
{
    /// <summary>
    /// Builds a multipart/form-data body from fields and files
    /// </summary>
    public class PostData
    {
        public static string boundary = "----JalriNixFormBoundary7MA4YWxkTrZu0gW";

        private List<PostDataParam> m_Params = new List<PostDataParam>();

        public List<PostDataParam> Params
        {
            get { return m_Params; }
        }

        public string GetPostData()
        {
            StringBuilder sb = new StringBuilder();
            foreach (PostDataParam p in m_Params)
            {
                sb.Append("--" + boundary + "\r\n");
                if (p.Type == PostDataParamType.File)
                {
                    sb.Append(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n", p.Name, p.FileName));
                    sb.Append("Content-Type: application/octet-stream\r\n");
                }
                else
                {
                    sb.Append(string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n", p.Name));
                }
                sb.Append("\r\n");
                sb.Append(p.Value);
                sb.Append("\r\n");
            }
            sb.Append("--" + boundary + "--\r\n");
            return sb.ToString();
        }
    }
}
