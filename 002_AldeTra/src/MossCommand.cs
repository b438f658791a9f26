/*
 * String constants naming the Moss wire protocol's commands, shared by the code that builds
 * outgoing frames and the dispatcher that reads server replies.
 */
namespace AldeTra
{
    static class MossCommand
    {
        /// <summary>
        /// Incoming actions that start with an underscore go through the dispatcher's switch. Any
        /// other action is passed to messageEvent and to the request callback.
        /// </summary>
        public const string TOKEN = "_TOKEN";
        public const string VALIDATE_VERSION  = "_VALIDATE_VERSION"; 
        public const string SERVER_TIME = "_SERVER_TIME";
        public const string CONNECT = "_CONNECT";
        public const string DISCONNECT = "_DISCONNECT";
        public const string UPDATE_STATUS = "_UPDATE_STATUS";
        public const string UPDATE_AVAILABILITY = "_UPDATE_AVAILABILITY";
        public const string GET_USER = "_GET_USER";        
        public const string GET_USERS = "_GET_USERS";   
        public const string GET_USERS_COUNT = "_GET_USERS_COUNT";   
        public const string SET_DATA = "_SET_DATA";   
        
        public const string GET_ROOMS= "_GET_ROOMS";        
        public const string JOIN_ROOM = "_JOIN_ROOM";
        public const string UPDATE_ROOM = "_UPDATE_ROOM";
        public const string RANDOM_PLAYER= "_RANDOM_PLAYER";        

        public const string INVOKE = "_INVOKE";
        public const string INVOKE_ON_ROOM = "_INVOKE_ON_ROOM";
        public const string INVOKE_ON_ALL = "_INVOKE_ON_ALL";
        public const string LOG = "_LOG";

        public const string PING = "_PING";
        public const string PONG = "_PONG";
        /// <summary>
        /// Heartbeat marker: each timer tick sends "@|", and an incoming "@" resets the missed-beat
        /// count before any other parsing.
        /// </summary>
        public const string THUMP = "@";
        /// <summary>
        /// Frame terminator. Received text is split on it, and the piece after the last one is held
        /// until more data completes it.
        /// </summary>
        public const string PIPE = "|";
    }
}
