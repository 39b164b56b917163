// Stands in for NativeWebSocket's close codes and WebSocketHelpers.ParseCloseCodeEnum, as RoomManager logs them.
using System;

namespace NativeWebSocket
{
    public enum WebSocketCloseCode
    {
        Normal = 1000, Away = 1001, ProtocolError = 1002, Undefined = 1004, NoStatus = 1005, Abnormal = 1006, ServerError = 1011
    }

    public static class WebSocketHelpers
    {
        public static WebSocketCloseCode ParseCloseCodeEnum(int closeCode) =>
            Enum.IsDefined(typeof(WebSocketCloseCode), closeCode) ? (WebSocketCloseCode)closeCode : WebSocketCloseCode.Undefined;
    }
}
