/*
 * Base class for text commands sent to a server and their XML replies. Data holds the command
 * string. A request packet gets an ID from a shared static counter, and that ID is appended to the
 * command as a -x flag. When a reply arrives, ResponseParser reads the CODE attribute of the /R/R
 * element into IsOK and ErrorMSG. ResponseHandler then fires Success or Failed, but only once
 * Resolved is set. Subclasses override ResponseParser to pull extra data, and they wrap their
 * typed callbacks into the plain Success and Failed actions.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

namespace Network
{
	public class Packet
	{
		#region Properties
		/// <summary>
		/// Starts at -1 until a value is assigned through SendTime.
		/// </summary>
		private double m_SendTime = -1;
		/// <summary>
		/// Shared by all packets and post-incremented, so the first request packet gets ID 0 and
		/// the next gets 1.
		/// </summary>
		private static int UniqueID = 0;
		#endregion
		#region Properties
		public String Data { get; protected set; }
		public int ID { get; set; }
		public bool IsRequest { get; private set; }
		public bool Resend { get; set; }
		public bool Resolved { get; set; }
		public Action Success { get; protected set; }
		public Action Failed { get; protected set; }
		public Action Cancel { get; set; }
		
		protected bool IsOK { get; set; }
		protected String ErrorMSG { get; set; }
		
		// время отправки пакета (?)
		public double SendTime  { get { return m_SendTime; } set { m_SendTime = value; } }
		
		#endregion
		
		#region Constructors
		public Packet () {
		}
		
		public Packet(String _Command, bool _Resend = true) {
			Data = _Command;
			Resend = _Resend;
		}
		
		public Packet(String _Command, bool _isRequest, bool _Resend) : this(_Command, _Resend) {
			IsRequest = _isRequest;
			if(IsRequest) {
				ID = UniqueID++;
				// For example, "DESK -d5" sent as the third request packet becomes "DESK -d5 -x2".
				Data += " -x"+ID.ToString();
			}
		}
		
		/// <summary>
		/// The packet counts as a request when at least one of the success or failure callbacks is
		/// given; with both null it gets no ID and no -x flag.
		/// </summary>
		public Packet(String _Command, Action _Success, Action _Fail = null, Action _Cancel = null, bool _Resend = true)
		: this(_Command, _Success!=null||_Fail!=null, _Resend)
		{
			Cancel = _Cancel;
			Success = _Success;
			Failed = _Fail;
		}
		
		// success with arg
		public Packet(String _Command, Action _Success, Action<string> _Fail, Action _Cancel = null, bool _Resend = true)
		: this(_Command, true, _Resend) {
			Cancel = _Cancel;
			Success = _Success;
			// The lambda reads ErrorMSG when it is invoked, not when it is built, so the failure
			// callback receives the text set by ResponseParser.
			Failed = () => { if(_Fail!=null) _Fail(ErrorMSG); };
		}
		#endregion
		
		public virtual void ResponseParser (XContainer _Packet) {
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						// IsOK becomes true only for "OK"; if /R/R is absent, nothing is set and
						// IsOK keeps its default of false.
						this.IsOK = att.Value == "OK";
						if(att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
					} else
						throw new Exception("Error in packet response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
		
		public virtual void ResponseHandler () {
			// Until Resolved is true, neither callback runs.
			if(!Resolved) return;
			
			if(IsOK)
				InvokeSuccess();
			else
				InvokeFailed();
		}
		
		/// <summary>
		/// Вызывается когда пакет собирается отправиться
		/// </summary>
		public virtual void OnSendPacket () {
		}

		#region Invoke event
		public void InvokeSuccess () {
			if(Success != null) {
				try {
					Success();
				} catch(Exception e) {
					// A throwing callback is logged and swallowed here, so it never reaches the
					// code that dispatched the response.
					Print.LogError("Error on packet success: " + e);
				}
			}
		}
		
		public void InvokeFailed () {
			if(Failed != null) {
				try {
					Failed();
				} catch(Exception e) {
					Print.LogError("Error on packet failed: " + e);
				}
			}
		}
		
		public void InvokeCancel () {
			if(Cancel != null) {
				try {
					Cancel();
				} catch(Exception e) {
					Print.LogError("Error on packet cancel: " + e);
				}
			}
		}
		#endregion
	}
}
