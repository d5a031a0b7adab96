using System;

namespace Evbelio.Mail.Transport
{
    /// <summary>
    /// OAuth 2.0
    /// Authorization: Bearer ___
    /// The Json Object that is sent from server is:
    /// json
    /// {
    ///  "RequestedByEvbelioId": "16052703XXX",
    ///  "RequestedAt": "2018-05-27T14:19:26.9858511Z",
    ///  "ExpiresAt": "2018-05-28T14:19:26.9858511Z"
    /// }
    /// </summary>
    public static class TransportAuthenticationHeaderKey
    {
        public static string Bearer = "Bearer";
    }

}
