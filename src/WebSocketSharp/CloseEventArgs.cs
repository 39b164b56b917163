using System;
using System.Text;

namespace WebSocketSharp
{
    /// <summary>
    /// Represents the event data for the <see cref="WebSocket.OnClose"/> event.
    /// </summary>
    public class CloseEventArgs : EventArgs
    {
        #region Private Fields

        private bool _clean;
        private ushort _code;
        private string _reason;

        #endregion

        #region Internal Constructors

        /// <summary>
        /// A close payload holds a big-endian status code in its first two bytes, followed by a
        /// UTF-8 reason.
        /// </summary>
        internal CloseEventArgs(PayloadData payload)
        {
            var data = payload.ApplicationData;
            var len = data.Length;

            // Fewer than two bytes means no code was sent, and 1005 is recorded instead. Bytes
            // 0x03 0xE8 give 1000.
            _code = len > 1
                    ? data.SubArray(0, 2).ToUInt16(ByteOrder.Big)
                    : (ushort)1005;

            // Only bytes after the code form the reason. Otherwise the reason is empty, never
            // null.
            _reason = len > 2
                      ? Encoding.UTF8.GetString(data.SubArray(2, len - 2))
                      : String.Empty;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the status code for the close.
        /// </summary>
        /// <value>
        /// A <see cref="ushort"/> that represents the status code for the close.
        /// </value>
        public ushort Code
        {
            get
            {
                return _code;
            }
        }

        /// <summary>
        /// Gets the reason for the close, if present.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that represents the reason for the close.
        /// </value>
        public string Reason
        {
            get
            {
                return _reason;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connection was closed cleanly.
        /// </summary>
        /// <value>
        /// <c>true</c> if the connection was closed cleanly; otherwise, <c>false</c>.
        /// </value>
        public bool WasClean
        {
            get
            {
                return _clean;
            }

            // Only set inside the library after construction, and false until then.
            internal set
            {
                _clean = value;
            }
        }

        #endregion
    }
}
