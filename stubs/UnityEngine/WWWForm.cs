// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	/// <summary>
	/// Form fields for a POST: sent URL-encoded ("a=1&amp;b=2"), or as multipart/form-data once binary data is added.
	/// </summary>
	public class WWWForm {
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly string m_Boundary;
		bool m_Multipart;

		public WWWForm() {
			const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			System.Random random = new System.Random();
			char[] b = new char[40];
			for (int i = 0; i < b.Length; i++) b[i] = chars[random.Next(chars.Length)];
			m_Boundary = new string(b);
		}

		public void AddField(string fieldName, string value) {
			m_Names.Add(fieldName);
			m_Values.Add(Encoding.UTF8.GetBytes(value ?? string.Empty));
			m_FileNames.Add(null);
			m_Types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		/// <summary>Adds a file part; the form is then sent as multipart/form-data.</summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
			m_Multipart = true;
			m_Names.Add(fieldName);
			m_Values.Add(contents ?? new byte[0]);
			m_FileNames.Add(fileName ?? (fieldName + ".dat"));
			m_Types.Add(mimeType ?? "application/octet-stream");
		}

		/// <summary>The Content-Type header the body needs.</summary>
		public Dictionary<string, string> headers {
			get {
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		/// <summary>The request body.</summary>
		public byte[] data {
			get {
				MemoryStream s = new MemoryStream();
				if (!m_Multipart) {
					for (int i = 0; i < m_Names.Count; i++) {
						if (i > 0) s.WriteByte((byte)'&');
						Write(s, WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i])));
					}
					return s.ToArray();
				}
				for (int i = 0; i < m_Names.Count; i++) {
					Write(s, "--" + m_Boundary + "\r\n");
					Write(s, "Content-Type: " + m_Types[i] + "\r\n");
					Write(s, "Content-disposition: form-data; name=\"" + m_Names[i] + "\"");
					if (m_FileNames[i] != null) Write(s, "; filename=\"" + m_FileNames[i] + "\"");
					Write(s, "\r\n\r\n");
					s.Write(m_Values[i], 0, m_Values[i].Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + m_Boundary + "--\r\n");
				return s.ToArray();
			}
		}

		static void Write(Stream s, string text) {
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
