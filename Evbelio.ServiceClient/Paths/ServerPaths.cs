/*
 * Holds the absolute addresses of the service endpoints the client calls, all built from one base
 * address. InitializePaths must run before any property is read: each property is a static Uri
 * that stays null until that call sets it, and only that method can set them. Key and server-id
 * lookups resolve under EvbelioPublicKeys.svc, while messaging and profile operations resolve
 * under EvbelioService.svc.
 */
using System;

namespace Evbelio.ServiceClient.Paths
{
    public static class ServerPaths
    {
        public static Uri FullyQualifiedPathToService { get; private set; }
        public static Uri FullyQualifiedPathToGetServerKeysService { get; private set; }

        public static Uri FullyQualifiedPathToWriteMessageMethod { get; private set; }
        public static Uri FullyQualifiedPathToReadMessageMethod { get; private set; }
        public static Uri FullyQualifiedPathToConfirmReceivedMessageMethod { get; private set; }
        public static Uri FullyQualifiedPathToPeekMessageMethod { get; private set; }

        public static Uri FullyQualifiedPathToCheckIfMessageReceivedMethod { get; private set; }

        public static Uri FullyQualifiedPathToGetServerIdsMethod { get; private set; }

        public static Uri FullyQualifiedPathToNewProfileCreateMethod { get; private set; }
        public static Uri FullyQualifiedPathToNewProfileRequestMethod { get; private set; }
        public static Uri FullyQualifiedPathToAlterProfileMethod { get; private set; }
        public static Uri FullyQualifiedPathToAlterProfileRequestMethod { get; private set; }
        public static Uri FullyQualifiedPathToReKeyProfileMethod { get; private set; }
        public static Uri FullyQualifiedPathToReKeyProfileRequestMethod { get; private set; }


        public static Uri FullyQualifiedPathToProfileByPhoneMethod { get; private set; }
        public static Uri FullyQualifiedPathToInviteContactsMethod { get; private set; }
        public static Uri FullyQualifiedPathToUpdatePushNotifyMethod { get; private set; }

        /// <summary>
        /// Each relative path is resolved against ServerPath using the standard base-and-relative
        /// rules, so the trailing slash matters. With a base path ending in /api/, WriteMessage
        /// resolves to /api/EvbelioService.svc/WriteMessage. Without that final slash, the api
        /// segment is replaced and the result is /EvbelioService.svc/WriteMessage. new
        /// Uri(ServerPath) throws for a null or relative string, so a bad base stops the method at
        /// its first step and leaves every property unset.
        /// </summary>
        internal static void InitializePaths(string ServerPath)
        {
            // When TryCreate returns false, the property keeps its old value (null on the first
            // call) instead of throwing. A later call overwrites only the properties whose address
            // could be built.
            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioPublicKeys.svc", out Uri? ServicePath ) )
            {
                FullyQualifiedPathToGetServerKeysService = ServicePath;
            }

            // This path lives under the keys service, not under EvbelioService.svc like the method
            // paths below.
            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioPublicKeys.svc/GetServerIds", out Uri? GetIdsPath ) )
            {
                FullyQualifiedPathToGetServerIdsMethod = GetIdsPath;
            }

            // This is the service root. The entries after it add a method name after a slash to
            // this same segment.
            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc", out Uri? EvbelioService ) )
            {
                FullyQualifiedPathToService = EvbelioService;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/WriteMessage", out Uri? WriteMessagePath ) )
            {
                FullyQualifiedPathToWriteMessageMethod = WriteMessagePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/ReadMessage", out Uri? ReadMessagePath ) )
            {
                FullyQualifiedPathToReadMessageMethod = ReadMessagePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/ConfirmReceivedMessage", out Uri? ConfirmReceivedMessagePath ) )
            {
                FullyQualifiedPathToConfirmReceivedMessageMethod = ConfirmReceivedMessagePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/PeekMessage", out Uri? PeekMessagePath ) )
            {
                FullyQualifiedPathToPeekMessageMethod = PeekMessagePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/CheckIfMessageReceived", out Uri? CheckIfMessageReceivedPath ) )
            {
                FullyQualifiedPathToCheckIfMessageReceivedMethod = CheckIfMessageReceivedPath;
            }

            // Profile operations each have a plain path and a Request path. The order of
            // assignment here differs from the order the properties are declared in, which has no
            // effect because each property is set on its own.
            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/NewProfileCreate", out Uri? NewProfileCreatePath ) )
            {
                FullyQualifiedPathToNewProfileCreateMethod = NewProfileCreatePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/NewProfileRequest", out Uri? NewProfileRequestPath ) )
            {
                FullyQualifiedPathToNewProfileRequestMethod = NewProfileRequestPath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/AlterProfile", out Uri? AlterProfilePath ) )
            {
                FullyQualifiedPathToAlterProfileMethod = AlterProfilePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/ReKeyProfile", out Uri? ReKeyProfilePath ) )
            {
                FullyQualifiedPathToReKeyProfileMethod = ReKeyProfilePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/ReKeyProfileRequest", out Uri? ReKeyProfileRequestPath ) )
            {
                FullyQualifiedPathToReKeyProfileRequestMethod = ReKeyProfileRequestPath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/AlterProfileRequest", out Uri? AlterProfileRequestPath ) )
            {
                FullyQualifiedPathToAlterProfileRequestMethod = AlterProfileRequestPath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/ProfileByPhoneLookup", out Uri? ProfileByPhonePath ) )
            {
                FullyQualifiedPathToProfileByPhoneMethod = ProfileByPhonePath;
            }

            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/InviteContacts", out Uri? InviteContactsPath ) )
            {
                FullyQualifiedPathToInviteContactsMethod = InviteContactsPath;
            }

            // This is the last step. The method returns nothing, so a caller cannot tell from its
            // result which addresses failed to resolve; only their still-null properties show it.
            if ( Uri.TryCreate( new Uri( ServerPath ), "EvbelioService.svc/UpdatePushNotify", out Uri? UpdatePushNotifyPath ) )
            {
                FullyQualifiedPathToUpdatePushNotifyMethod = UpdatePushNotifyPath;
            }
        }
    }
}
