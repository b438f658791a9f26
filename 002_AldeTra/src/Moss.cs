using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using BestHTTP.WebSocket;
using UnityEngine;
using BestHTTP;
using System.Threading;


namespace AldeTra
{
    /// <summary>
    /// Moss, the websocket controller for online multiplayer
    /// </summary>
    /// <typeparam name="T">The user/player data container</typeparam>
    public class Moss<T>
    {
        /// <summary>
        /// Filled by the server's "_TOKEN" reply after the socket opens.
        /// </summary>
        protected string _sessionToken = null;

        private Dictionary<int, Action<object[]>> _reqCallback = new Dictionary<int, Action<object[]>>();
        private Regex _commandsPat = new Regex("^(connect|waiting|disconnect|updateStatus|getUser|getUsers|getUsersCount|invoke|invokeOnRoom|invokeOnAll|setTimeOut|ping|pong|randomPlayer|setData|log)$");
        /// <summary>
        /// Incoming frames carry four fields: action, user JSON, info and request id. Only the
        /// action must be non-empty. Outgoing frames built in _SendMessage carry three: command,
        /// args and request id.
        /// </summary>
        private Regex _processPat = new Regex(@"^#MOSS#<!(.+)!>#<!(.+)?!>#<!(.+)?!>#<!(.+)?!>#$");
        private int _request = 1;
        private int heartbeatsMissed = 0;

        public string passHash;

        // game status (managed by the server)
        protected const string OK = "OK";
        protected const string ERROR = "ERROR";
        protected const string AUTH_ERROR = "AUTH_ERROR";
        protected const string AUTH_REQUIRED = "AUTH_REQUIRED";
        protected const string WAITING = "WAITING";
        protected const string DOUBLE_LOGIN = "DOUBLE_LOGIN";
        protected const string ALREADY_LOGIN = "ALREADY_LOGIN";
        protected const string CONNECTED_TWICE = "CONNECTED_TWICE";

        protected const string ROOM_FULL_ERROR = "ROOM_FULL_ERROR";
        protected const string ROOM_NOT_AVAILABLE = "ROOM_NOT_AVAILABLE";
        protected const string TOO_MANY_REQUESTS = "TOO_MANY_REQUESTS";
        protected const string NULL = "null";

        protected MossUser _user;
        public bool IsConnected { get; private set; } = false;

        // available status
        private const int AVAILABLE = 1;
        private const int UNAVAILABLE = 0;

        private const string MESSAGE_DELIMITER = "&!";
        private string _lastMessage;
        private MossConfigData _configData;
        private WebSocket _webSocket;
        private string[] parsedTransformMessage;

        // events
        public Action connectEvent;
        public Action waitingEvent;
        public Action loggedOutEvent;
        public Action openEvent;
        public Action closeEvent;
        public Action loginAuthError;
        public Action versionValidationError;
        public Action<string> errorEvent;
        public Action disconnectEvent;
        public Action doubleLoginEvent;
        public Action alreadyLoginEvent;
        public Action<string, string, MossUser> messageEvent;
        public Action<long> serverTimeEvent;
        public Action<string> statusUpdatedEvent;
        public Action<string> availabilityUpdatedEvent;
        public Action<MossUser> userEvent;
        public Action<List<MossUser>> usersEvent;
        public Action<int> usersCountEvent;
        public Action<bool> invokeEvent;
        public Action<string> joinRoomEvent;
        public Action<string[]> transformEvent;
        public Action<MossUser> userRoomUpdateEvent;

        /// <summary>
        /// With 5 seconds and 3 skips, an unanswering server is dropped after about 15 seconds.
        /// </summary>
        private float heartbeatInterval = 5f;
        private int maxHeartbeatSkips = 3;
        private bool heartBeating = false;
        private string lastPositionMsg = string.Empty;

        // "wss://" sends the login and every message over TLS
        public string serverScheme = "ws://";

        private Timer heartbeatTimer = null;

        /// <summary>
        /// Is the Moss instance connected to the Moss websocket server? 
        /// </summary>
        /// <value>True when the Moss instance has a valid connection to the Moss server</value>
        public bool HasServerConnection { get { return _webSocket != null && _webSocket.IsOpen; } }


        /// <summary>
        /// is the Moss instance going to attempt a connection. 
        /// </summary>
        /// <value>True when <see cref="Connect">Connect</see> has been called on the objct.</value>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// is the Moss instance validated on the Moss server. 
        /// </summary>
        /// <value>True when <see cref="Login">Login</see> has beem called on the objct.</value>
        public bool IsLoggedIn { get; protected set; }

        /// <summary>
        /// Connect to the Moss server
        /// </summary>
        /// <remarks>
        /// To initialize the Moss Instance you must connect to the Moss server. 
        /// Optionally you can insert custom configuration values in the call to the function
        /// </remarks>
        /// <param name="host">The server's hostname, ip or url</param>
        /// <param name="port">The port where the mos websocket server is running</param>
        /// <param name="socketTimeout">custom abort connection if no response from server</param>
        /// <param name="socketPongTimeout">custom abort connection if no pong response from server</param>
        /// <param name="mossName">custom prefix for debub logs</param>
        /// <param name="appVersion">custom app version number</param>
        /// <param name="doLogs">text display to the console on websockets calls</param>
        /// 
        public void Connect(string host, int port, float socketTimeout = 0f, float socketPongTimeout = 0f, string mossName = "Moss", long appVersion = 0, bool doLogs = false)
        {
            // This only logs; a second Connect still replaces the connection.
            if (IsInitialized)
                PrintToConsole("Already initialized!");

            // A new config is built, so a config passed to Connect(MossConfigData) is copied field
            // by field rather than kept.
            _configData = new MossConfigData(host, port, socketTimeout, socketPongTimeout, mossName, appVersion, doLogs);

            if (!ValidConfigurationData(_configData))
                return;

            // Host and port are concatenated after the scheme, so host must not include its own
            // scheme or port.
            Uri uri = new Uri(serverScheme + _configData.host + ":" + _configData.port);

            PrintToConsole("Connecting to: " + uri.AbsoluteUri);

            // kill previous connection
            if (_webSocket != null){
                // Events are detached before closing so the old socket's close callback can't run
                // _OnClosed and null out the new socket created below.
                ShutdownEvents();
                StopHeartbeat();
                _webSocket.Close();
                _webSocket = null;
            }

            _webSocket = new WebSocket(uri);

            // Copies the global BestHTTP proxy onto this socket's request.
            if (HTTPManager.Proxy != null)
                _webSocket.InternalRequest.Proxy = new HTTPProxy(HTTPManager.Proxy.Address, HTTPManager.Proxy.Credentials, false);

            // add web socket events
            ListenToEvents();

            // message queued after net fragmentation
            _lastMessage = "";

            _webSocket.Open();

            // Open returns before the connection is up. IsInitialized only means an attempt was
            // made; HasServerConnection turns true once the socket opens.
            IsInitialized = true;
        }

        /// <summary>
        /// Connect to the Moss server using a Moss Configuration object 
        /// </summary>
        /// <param name="configData">Valid configuration object with Moss Server configuration</param>
        public void Connect(MossConfigData configData)
        {
            if (!ValidConfigurationData(configData))
                return;

            Connect(configData.host, configData.port, configData.socketTimeout, configData.socketPongTimeout, configData.mossName, configData.appVersion, configData.doLogs);
        }

        /// <summary>
        /// Connect to the Moss server using internal configuration data
        /// </summary>
        public void Connect()
        {
            // If no config was ever set, validation fails and nothing happens. The error log is
            // silent too, because logging reads the same null config.
            Connect(_configData);
        }

        /// <summary>
        /// Is the configuration object valid for a Moss connection?
        /// </summary>
        public bool ValidConfigurationData(MossConfigData configData)
        {
            bool valid = true;

            if (configData == null)
                valid = false;

            // -1 is the unset port default from MossConfigData. Other port values are not
            // range-checked here.
            if (valid && (string.IsNullOrEmpty(configData.host) || configData.port == -1))
                valid = false;

            if (!valid)
                PrintToConsole("<color = red>[ERROR] </color>Invalid configuration file!");

            return valid;
        }

        /// <summary>
        /// Retrive the Moss websocket server configuration
        /// </summary>
        /// <returns> The Moss server' configuration object</returns>
        /// <seealso cref="MossConfigData"></seealso>
        public MossConfigData GetConfig() => _configData;

        /// <summary>
        /// Set the Moss websocket server configuration
        /// </summary>
        /// <param name="configData"> The Moss server' configuration to set </param>
        /// <seealso cref="MossConfigData"></seealso>
        public void SetConfig(MossConfigData configData)
        {
            if (ValidConfigurationData(configData))
                _configData = configData;
        }


        /// <summary>
        /// get connection host name
        /// </summary>
        /// <returns> The Host name </returns>
        public string GetCurrentHost() => _configData.host;
        /// <summary>
        /// Get the port where the Moss server is running
        /// </summary>
        /// <returns> The port number </returns>
        public int GetCurrentPort() => _configData.port;

        /// <summary>
        /// Retrive  the debug enables status
        /// </summary>
        /// <returns> The status </returns>
        public bool IsDebug() => _configData.doLogs;

        /// <summary>
        /// Set  the debug enables status
        /// </summary>
        public void SetDebug(bool debug) => _configData.doLogs = debug;

        /// <summary>
        /// Get the user's persistent data. 
        /// </summary>
        /// <returns> An object representing the user's persistent data or null if not successfully logged in (<see cref="Login">Login(..)</see>)</returns>
        public MossUser GetMySelf => _user;

        /// <summary>
        /// Is the server confirmed to be the correct version for the client
        /// </summary>
        /// <remarks>
        /// If this setting is false then the client should stop and inform the user that an application update is a requirement.
        /// </remarks>
        /// <returns> A boolean status </returns>
        public bool ValidVersion { get; private set; } = true;

        /// <summary>
        /// Attach to web socket events not to be called by external callers
        /// </summary>
        private void ListenToEvents()
        {
            if (_webSocket == null)
                return;

            _webSocket.OnOpen += _OnOpen;
            _webSocket.OnMessage += _OnMessageReceived;
            _webSocket.OnClosed += _OnClosed;
            _webSocket.OnError += _OnError;
        }

        /// <summary>
        /// Dettach from web socket events not to be called by external callers
        /// </summary>
        private void ShutdownEvents()
        {
            if (_webSocket == null)
                return;

            _webSocket.OnOpen -= _OnOpen;
            _webSocket.OnMessage -= _OnMessageReceived;
            _webSocket.OnClosed -= _OnClosed;
            _webSocket.OnError -= _OnError;
        }

        /// <summary>
        /// Send a raw message to the server
        /// </summary>
        /// <param name="message">the specially formated websockets message</param>
        private void _SendRawMessage(string message)
        {
            if (HasServerConnection)
                _webSocket.Send(message);
        }

        /// <summary>
        /// Send a websockets message to the Moss websocket server
        /// </summary>
        /// <remarks>This message is for internal use only by the Moss framework</remarks>
        /// <param name="command">the Moss command</param>
        /// <param name="callback">action to call when the response from server is received</param>
        /// <param name="args">the command arguments</param>
        protected void _SendMessage(string command = "", Action<object[]> callback = null, params string[] args)
        {
            // Without an open socket the message is dropped: no id is used and the callback is
            // never stored or called.
            if (HasServerConnection)
            {
                // Ids are incremented before use, so the first request is 2. Callbacks are keyed
                // by id and removed once a reply with that id is processed. A request whose reply
                // never arrives keeps its callback.
                _request++;

                if (callback != null)
                    _reqCallback[_request] = callback;

                // Example: command "_JOIN_ROOM" with arg "lobby" and id 5 gives
                // "|#MOSS#<!_JOIN_ROOM!>#<!lobby!>#<!5!>#|". Several args are joined with "&!".
                string message = "|#MOSS#<!" + command + "!>#<!" + string.Join(MESSAGE_DELIMITER, args) + "!>#<!" + _request.ToString() + "!>#|";

                // The connect command carries the username and password, so only its name is
                // logged.
                PrintToConsole("[SEND]" + (command == MossCommand.CONNECT ? command : message));

                _webSocket.Send(message);
            }
        }



        /// <summary>
        /// get the  Moss' server time
        /// </summary>
        /// <remarks> the message contains the server time in milliseconds.</remarks>
        /// <code> 
        /// _moss.serverTimeEvent += OnServerTime;
        /// void OnServerTime(long time)
        /// {
        ///     Console.log(time);
        /// }
        /// </code>
        public void GetServerTime() => Call(MossCommand.SERVER_TIME);

        /// <summary>
        /// Login the user
        /// </summary>
        /// <seealso cref="IsLoggedIn"/>
        /// <seealso cref="GetMySelf"/>
        protected void Login(string id, string room, string status = "", string username = "", string password = "", string userData = "", object loginParameters = null, Action<object[]> callback = null)
        {
            // A null or empty id becomes 0. A non-numeric id throws from Convert.ToInt64 before
            // anything is sent. The reply arrives as a "_CONNECT" status handled in _OnMessage.
            _user = new MossUser(string.IsNullOrEmpty(id) ? 0 : Convert.ToInt64(id), room, status);

            _SendMessage(MossCommand.CONNECT, callback, id != null ? id : "", room, status, username, password, JsonUtility.ToJson(loginParameters));
        }

        /// <summary>
        /// Disconnect the user
        /// </summary>
        /// <seealso cref="IsLoggedIn"/>
        /// <seealso cref="GetMySelf"/>
        public void Disconnect() => _SendMessage(MossCommand.DISCONNECT);

        /// <summary>
        /// Join a room and leave the currently joined one if any
        /// </summary>
        /// <seealso cref="MossUser.room"/>
        /// <seealso cref="userRoomUpdateEvent"/>
        public void JoinRoom(string id_room, Action<object[]> callback = null) => _SendMessage(MossCommand.JOIN_ROOM, callback, id_room);

        /// <summary>
        /// Update the user status
        /// </summary>
        /// <remarks>
        /// On success the callback and the callback event respond with the <see cref="MossUser.status"/> string may be the same status or the a new one defined on the server. All users currently connected will receive the updatedispatched event <see cref="usersEvent"/> and <see cref="userEvent"/>
        /// </remarks>
        /// <seealso cref="MossUser.status"/>
        /// <seealso cref="statusUpdatedEvent"/>
        public void UpdateStatus(string status, Action<object[]> callback = null) => _SendMessage(MossCommand.UPDATE_STATUS, callback, status);

        /// <summary>
        /// Updates the user’s availability state
        /// </summary>
        /// <remarks>
        /// Any user can update the availability status if they are connected and are requesting the update. If the command is sent with an argument the server will stick to the sended value if and only if the player id matches the the connected player. On success the callback and the callback event respond with the <see cref="MossUser.available"/> boolean may be the same status or the a new one defined on the server. All users currently connected will receive the updatedispatched event <see cref="usersEvent"/> and <see cref="userEvent"/>
        /// </remarks>
        /// <seealso cref="MossUser.available"/>
        /// <seealso cref="availabilityUpdatedEvent"/>
        public void UpdateAvailability(bool status, Action<object[]> callback = null, bool force = false)
        {
            // Needs Login first, since _user is created there. The local flag changes as soon as
            // the request is sent, before any reply. An unchanged value sends nothing unless force
            // is set.
            if (_user.available != status || force)
            {
                _SendMessage(MossCommand.UPDATE_AVAILABILITY, callback, (status ? AVAILABLE : UNAVAILABLE).ToString());
                _user.available = status;
            }
        }

        /// <summary>
        /// Get a user by id
        /// </summary>
        /// <remarks>
        /// On success the callback and the callback event respond with the <see cref="userEvent"/> containing the <see cref="MossUser">MossUser</see> instance. 
        /// </remarks>
        /// <seealso cref="userEvent"/>
        public void GetUser(string id, string room = "", Action<object[]> callback = null) => _SendMessage(MossCommand.GET_USER, callback, id, !String.IsNullOrEmpty(room) ? room : _user.room);

        /// <summary>
        /// Get a list of users
        /// </summary>
        /// <remarks>
        /// On success the callback and the callback event respond with the <see cref="usersEvent"/> containing the a list of <see cref="MossUser">MossUser</see> instances. 
        /// The server can also filter results, by availability or by a custom search dictionary 
        /// </remarks>
        /// <seealso cref="usersEvent"/>
        public void GetUsers(string room, int limit, int page, int available, Dictionary<string, string> search, Action<object[]> callback = null)
        {
            string searchValues = "";
            if (search != null)
            {
                foreach (string key in search.Keys)
                    searchValues += (searchValues.Length > 0 ? "," : "") + key + "," + search[key];
            }
            // An empty room falls back to the logged-in user's room, which requires Login to have
            // run.
            _SendMessage(MossCommand.GET_USERS, callback, !String.IsNullOrEmpty(room) ? room : _user.room, limit.ToString(), page.ToString(), available.ToString(), searchValues);
        }

        /// <summary>
        /// Set user data
        /// </summary>
        /// <remarks>
        /// The data is persistent through sessions.
        /// </remarks>
        public void SetData(string key, string value, Action<object[]> callback = null) => _SendMessage(MossCommand.SET_DATA, callback, key, value);


        /// <summary>
        /// Set user data from a dictionary (ex: dictionary.Add("id1", "value1");)
        /// </summary>
        public void SetDataMulti(System.Collections.IDictionary args)
        {
            // Each key is sent as its own _SET_DATA request with no callback. Keys must be
            // strings, or the loop's cast throws.
            foreach (string key in args.Keys)
                SetData(key, args[key].ToString(), null);
        }
        /// <summary>
        /// Remove user data by key
        /// </summary>
        public void RemoveData(string key, Action<object[]> callback = null) => _SendMessage(MossCommand.SET_DATA, callback, key,"");
        /// <summary>
        /// Get the total of users connected to the server
        /// </summary>
        /// <remarks>
        ///  The callback and the callback event respond with the total of connected users in a <code>int</code>. 
        /// </remarks>
        public void GetUsersCount(string room = "", Action<object[]> callback = null) => _SendMessage(MossCommand.GET_USERS_COUNT, callback, !String.IsNullOrEmpty(room) ? room : _user.room);

        /// <summary>
        /// get a random player
        /// </summary>
        /// <remarks>
        ///  The callback and the callback event respond with a <code>MossUser</code> object containing the player's info.  
        /// </remarks>
        public void RandomPlayer(string room = "", Action<object[]> callback = null) => _SendMessage(MossCommand.RANDOM_PLAYER, callback, !String.IsNullOrEmpty(room) ? room : _user.room);

        /// <summary>
        /// invoke a command on a specific player
        /// </summary>
        /// <remarks>
        ///  The callback and the callback event respond with a boolean representing the success or failure of the operation. Send event messages to a player
        ///  are sent on the action returned by the <code>invokeEvent</code> action  
        /// </remarks>
        protected void Invoke(string id, string command, object values = null, string room = null, Action<object[]> callback = null) => _SendMessage(MossCommand.INVOKE, callback, id, !String.IsNullOrEmpty(room) ? room : _user.room, command, values != null ? JsonUtility.ToJson(values) : String.Empty);

        /// <summary>
        /// invoke a command on the room
        /// </summary>
        /// <remarks>
        ///  The callback and the callback event respond with a boolean representing the success or failure of the operation. Send event messages to the room
        ///  are sent on the action returned by the <code>invokeEvent</code> action  
        /// </remarks>
        protected void InvokeOnRoom(string command, object values = null, string room = null, Action<object[]> callback = null) => _SendMessage(MossCommand.INVOKE_ON_ROOM, callback, !String.IsNullOrEmpty(room) ? room : _user.room, command, values != null ? JsonUtility.ToJson(values) : String.Empty);

        /// <summary>
        /// invoke a command on all users online
        /// </summary>
        /// <remarks>
        ///  The callback and the callback event respond with a boolean representing the success or failure of the operation. Send event messages to all users online
        ///  are sent on the action returned by the <code>invokeEvent</code> action  
        /// </remarks>
        protected void InvokeOnAll(string command, object values = null, Action<object[]> callback = null) => _SendMessage(MossCommand.INVOKE_ON_ALL, callback, command, values != null ? JsonUtility.ToJson(values) : String.Empty);

        /// <summary>
        /// log a message into the server
        /// </summary>
        /// <remarks>
        ///  The callback and the callback event respond with a boolean representing the success or failure of the operation.    
        /// </remarks>
        public void LogMessage(object values) => _SendMessage(MossCommand.LOG, null, values is string ? (string)values : JsonUtility.ToJson(values));

        /// <summary>
        /// call a custom command on the server side
        /// </summary>
        /// <remarks>
        ///  <code>callback</code> represents the async response if any from the server  
        /// </remarks>
        /// <param name="command">the custom command</param>
        /// <param name="values">any custom data expected by the custom command</param>
        /// <param name="callback">the response callback</param>
        protected void Call(string command, object values = null, Action<object[]> callback = null)
        {
            // The reserved list is lowercase without the underscore, so internal names like
            // "_TOKEN" and "_SERVER_TIME" pass here, which _OnOpen and GetServerTime rely on.
            // Matching is case-sensitive and whole-name.
            if (_commandsPat.IsMatch(command))
                PrintToConsole("Could not send! The command '" + command + "' is reserved!!");
            else
                _SendMessage(command, callback, values != null ? JsonUtility.ToJson(values) : String.Empty);
        }
        private void RemoveReqCallback(string request)
        {
            int requestNum;
            if (Int32.TryParse(request, out requestNum))
                _reqCallback.Remove(requestNum);
        }
        private void ReqCallback(string request, object[] args = null)
        {
            int requestNum;
            if (!string.IsNullOrEmpty(request) && Int32.TryParse(request, out requestNum))
                if (_reqCallback.ContainsKey(requestNum))
                    _reqCallback[requestNum]?.Invoke(args);
        }

        private void ProcessDelayedMessage(string msg)
        {
            // timer because dispatch comes after other responses by design (or by accident) 
            Timer timer = null;
            timer = new Timer(
            (obj) => {
                _OnMessage(msg);
                timer.Dispose();
            }, null, 1000, -1);
        }

        private void _OnMessage(string msg)
        {

            // Heartbeat replies return before logging, so they never appear in the log.
            if (msg.Equals(MossCommand.THUMP))
            {
                ClearHeartbeatSkips();
                return;
            }

            if (!string.IsNullOrEmpty(msg))
                PrintToConsole("[RECEIVED] : " + msg);

            // transform move
            if (msg.IndexOf("&") == 0)
            {
                // save memory and dont allocate a new array
                parsedTransformMessage = null;
                // A transform frame is '&' followed by values split on commas or spaces: "&1 2 3 0
                // 0 0 1" gives seven strings. It carries no request id, so no callback is
                // involved.
                parsedTransformMessage = msg.Substring(1, msg.Length - 1).Split(new char[] { ',', ' ' });
                transformEvent.SafeInvoke(parsedTransformMessage);
                return;
            }

            // other messages
            Match processMatch = _processPat.Match(msg);
            // Actions starting with '_' are protocol replies handled by the switch. Any other
            // action is a custom message forwarded to messageEvent together with its request
            // callback.
            if (processMatch.Success)
            {
                string[] patMatch = { "", processMatch.Groups[1].Value, processMatch.Groups[2].Value, processMatch.Groups[3].Value, processMatch.Groups[4].Value, "" };

                // If trying to access an index outside the bounds of our array
                if (patMatch.Length != 6)
                    return;

                string action = patMatch[1];
                string info = patMatch[3];
                string request = patMatch[4];

                // The user field may be empty, in which case Parse leaves a default MossUser with
                // id 0.
                MossUser user = new MossUser();
                user.Parse(patMatch[2]);

                PrintToConsole("ProcessMessage action: " + action + ", message:" + info + ", request:" + request);

                // user processes meta commands with _ (underscore)
                if (!action.StartsWith("_"))
                {

                    // tell user, forward
                    messageEvent?.Invoke(action, info, user);
                    // The callback gets the info string as its only argument and is removed right
                    // after, so each request is answered once.
                    ReqCallback(request, new object[] { info });
                    RemoveReqCallback(request);

                }
                else
                {
                    switch (action)
                    {
                        case MossCommand.CONNECT:
                            switch (info)
                            {
                                case OK:
                                    connectEvent.SafeInvoke();
                                    break;

                                case ERROR:
                                    errorEvent.SafeInvoke("connection error!");
                                    break;

                                case WAITING:
                                    waitingEvent.SafeInvoke();
                                    break;

                                case DOUBLE_LOGIN:
                                    doubleLoginEvent.SafeInvoke();
                                    break;

                                case ALREADY_LOGIN:
                                    alreadyLoginEvent.SafeInvoke();
                                    break;

                                case CONNECTED_TWICE:
                                    PrintToConsole("WARNING - Connected twice!");
                                    doubleLoginEvent.SafeInvoke();
                                    break;

                                case AUTH_ERROR:
                                    loginAuthError.SafeInvoke();
                                    break;
                                case AUTH_REQUIRED:
                                    break;
                            }
                            // The callback receives null whatever the connect status. The outcome
                            // is reported only through the events above.
                            ReqCallback(request, null);
                            break;

                        case MossCommand.VALIDATE_VERSION:
                            switch (info)
                            {
                                case OK:
                                    break;
                                case ERROR:
                                    // A failed version check marks the client invalid and closes
                                    // the socket. ValidVersion is never set back to true.
                                    ValidVersion = false;
                                    _webSocket.Close();
                                    versionValidationError.SafeInvoke();
                                    break;
                            }
                            break;

                        case MossCommand.DISCONNECT:
                            IsConnected = false;
                            IsLoggedIn = false;
                            loggedOutEvent.SafeInvoke();
                            disconnectEvent.SafeInvoke();
                            ReqCallback(request, null);
                            break;


                        case MossCommand.UPDATE_STATUS:
                            _user.status = info;
                            statusUpdatedEvent.SafeInvoke(info);
                            ReqCallback(request, new object[] { info });
                            break;

                        case MossCommand.UPDATE_AVAILABILITY:
                            availabilityUpdatedEvent.SafeInvoke(info);
                            // The event gets the raw info. The callback gets true only when info
                            // is "1", the AVAILABLE value.
                            ReqCallback(request, new object[] { info == AVAILABLE.ToString() });
                            break;

                        case MossCommand.GET_USER:
                            var requestedUser = new MossUser();
                            requestedUser.Parse(info);

                            userEvent.SafeInvoke(requestedUser);
                            ReqCallback(request, new object[] { requestedUser });
                            break;

                        case MossCommand.GET_USERS:
                            List<MossUser> items = new List<MossUser>();

                            // Users are separated by "&!" like outgoing args. Empty entries are
                            // skipped, so an empty info yields an empty list.
                            string[] users = info.Split(new string[] { MESSAGE_DELIMITER }, StringSplitOptions.None);
                            for (int i = 0; i < users.Length; i++)
                            {
                                var item = new MossUser();  
                                if (!string.IsNullOrEmpty(users[i]))
                                {
                                    item.Parse(users[i]);
                                    items.Add(item); 
                                }
                            }
                            usersEvent.SafeInvoke(items);
                            // The callback's arguments are the users themselves, one per element,
                            // not a single list.
                            ReqCallback(request, items.ToArray());
                            break;

                        case MossCommand.GET_USERS_COUNT:
                            int userCount;
                            // A non-numeric count fires neither the event nor the callback.
                            if (Int32.TryParse(info, out userCount))
                            {
                                usersCountEvent.SafeInvoke(userCount);
                                ReqCallback(request, new object[] { userCount });
                            }
                            break;


                        case MossCommand.INVOKE:
                        case MossCommand.INVOKE_ON_ROOM:
                        case MossCommand.INVOKE_ON_ALL:
                            var success = (info == OK);
                            invokeEvent.SafeInvoke(success);
                            ReqCallback(request, new object [] { success });
                            break;

                        case MossCommand.RANDOM_PLAYER:
                            var userRandom = new MossUser();

                            // The literal "null" means no player was found. The callback then gets
                            // a null user.
                            if ( info != NULL ) 
                                userRandom.Parse(info);
                            else
                                userRandom = null;

                            ReqCallback(request, new object [] { userRandom });
                            break;

                        case MossCommand.SET_DATA:
                            ReqCallback(request);
                            break;

                        case MossCommand.LOG:
                            ReqCallback(request, new object[] { info == OK });
                            break;

                        case MossCommand.TOKEN:
                            _sessionToken = info;
                            break;

                        case MossCommand.JOIN_ROOM:
                            joinRoomEvent.SafeInvoke(info);
                            switch (info)
                            {
                                case OK:
                                    break;
                                case ROOM_FULL_ERROR:
                                    break;
                                case ROOM_NOT_AVAILABLE:
                                    break;
                            }
                            break;

                        case MossCommand.UPDATE_ROOM:
                            // The local user's room follows this message. The room defaults in
                            // GetUser, GetUsers, GetUsersCount, RandomPlayer and the Invoke
                            // methods read it.
                            user.room = _user.room = info;
                            userRoomUpdateEvent.SafeInvoke(user);
                            break;

                        case MossCommand.SERVER_TIME:
                            // Int64.Parse throws on non-numeric info.
                            serverTimeEvent.SafeInvoke(Int64.Parse(info));
                            break;

                        default:
                            PrintToConsole("WARNING - Command '" + action + "' not implemented, please update plugin!");
                            break;
                    }

                    // Every underscore reply clears its request's callback. This includes branches
                    // that never call it and a _GET_USERS_COUNT whose info is not an integer.
                    RemoveReqCallback(request);
                }
            }
        }

        private void StartHeartbeat()
        {
            PrintToConsole("Starting Heartbeat!");
            // The first beat comes after one second, then one every heartbeatInterval seconds. The
            // timer callback runs on a thread-pool thread, not on Unity's main thread.
            heartbeatTimer = new Timer((obj) => { Beat(); }, null, 1000, (int)(heartbeatInterval * 1000.0f));
        }

        private void Beat()
        {
            heartBeating = true;
            if (HasServerConnection && heartBeating)
            {
                // Each beat counts as missed until an "@" reply resets the count. With the
                // defaults, beats go out at 1, 6 and 11 seconds. If none is answered, the tick at
                // 16 seconds stops the heartbeat and sends a disconnect.
                if (heartbeatsMissed >= maxHeartbeatSkips)
                {
                    StopHeartbeat();
                    Disconnect();
                    return;
                }

                heartbeatsMissed += 1;

                // Sent raw as "@|", without a request id or callback.
                _SendRawMessage(MossCommand.THUMP + MossCommand.PIPE);
            }
        }
        private void ClearHeartbeatSkips()
        {
            heartbeatsMissed = 0;
        }
        private void StopHeartbeat()
        {
            PrintToConsole("Stopping heartbeat.");
            heartBeating = false;
            heartbeatTimer?.Dispose();
            // Resetting the count lets the next connection start with no misses.
            ClearHeartbeatSkips();
        }


        /// <summary>
        /// send position and rotation
        /// </summary>
        /// <remarks>
        /// The rotation is sent with a <code>y</code> default value of zero.
        /// These messages are more performatic than calling other commands.
        /// </remarks>
        protected void SendTransform(string pX, string pY, string pZ, string rX, string rY, string rZ, string rW)
        {
            if (HasServerConnection)
            {
                // Example: "&1 2 3 0 0 0 1|". Identical consecutive transforms are sent only once.
                string transformMessage = "&" + pX + " " + pY + " " + pZ + " " + rX + " " + rY + " " + rZ + " " + rW + MossCommand.PIPE;

                // Only an exact string repeat is skipped, so "1" and "1.0" count as different.
                if (lastPositionMsg == transformMessage)
                    return;

                lastPositionMsg = transformMessage;

                PrintToConsole(String.Format("Sending transform position ({0},{1},{2}) rotation({3},{4},{5},{6})", pX, pY, pZ, rX, rY, rZ, rW));
                _webSocket.Send(transformMessage);
            }
            else
                PrintToConsole("WARNING - SendTransform request ignored! Websocket connection not found!");
        }


        /// <summary>
        /// get the current connection session token
        /// </summary>
        /// <remarks>
        /// A successfull connection contains the session's token.
        /// </remarks>
        public string GetSessionToken => _sessionToken;


        /// <summary>
        /// invoke a <code>validateVersion</code> command to the server
        /// </summary>
        /// <remarks>
        ///  The server should respond with a boolean on the <code>versionValidationError</code> event and all contact with Moss should stop if false. 
        /// </remarks>
        public void ValidateVersion() => _SendMessage(MossCommand.VALIDATE_VERSION, null, _configData.appVersion.ToString());

        private void _OnOpen(WebSocket webSocket)
        {
            IsConnected = true;
            openEvent.SafeInvoke();
            // The heartbeat starts before the token and version requests. The token reply is
            // stored in _sessionToken, not passed to a callback.
            StartHeartbeat();

            Call(MossCommand.TOKEN);
            ValidateVersion();
        }

        
        private void _OnMessageReceived(WebSocket webSocket, string message)
        {
            message = _lastMessage + message;
            // Frames end with '|'. Every piece except the last is complete. The text after the
            // final '|' is held in _lastMessage and prefixed to the next chunk. Example:
            // "@|#MOSS#<!_LOG!>#<!!>#<!OK!>#<!7!>#|#MO" gives "@", the _LOG frame, and "#MO",
            // which waits for the rest. Empty pieces, such as the one before a leading '|', match
            // no branch in _OnMessage.
            string[] messages = message.Split(new char[] { '|' });

            if (messages.Length != 0)
            {
                for (int i = 0; i < messages.Length - 1; i++)
                    _OnMessage(messages[i]);

                // Store last position, the message following the last '|' is incomplete
                _lastMessage = messages[messages.Length - 1];
            }

        }

        private void _OnClosed(WebSocket webSocket, UInt16 code, string message)
        {
            PrintToConsole("<color=yellow>[WARNING]</color> WebSocket Closed!");
            closeEvent.SafeInvoke();
            StopHeartbeat();

            IsConnected = false;
            IsLoggedIn = false;
            ShutdownEvents();

            // With the reference dropped, HasServerConnection is false and sends are ignored until
            // Connect runs again. IsInitialized false lets Connect proceed without the warning.
            _webSocket = null;
            IsInitialized = false;
        }

        private void _OnError(WebSocket webSocket, Exception ex)
        {
            // The exception may be null.
            string errorMsg = ex != null ? ex.Message : "";
            PrintToConsole("<color=red>[ERROR]</color> WebSocketError! " + errorMsg);
            StopHeartbeat();

            ShutdownEvents();

            _webSocket = null;
            IsConnected = false;
            IsLoggedIn = false;
            IsInitialized = false;

            // Same teardown as _OnClosed, with the error event fired last.
            errorEvent.SafeInvoke("WebSocketError! " + errorMsg);
        }

        private void PrintToConsole(string message)
        {
            // Logging stays off until a config with doLogs is set; earlier messages are dropped.
            if (_configData != null && _configData.doLogs)
                Debug.Log("<" + _configData.mossName + "> " + message);
        }

        /// <summary>
        /// The user/player data as known by the Moss server
        /// </summary>
        [Serializable]
        public class MossUser
        {
            public string room;
            public string status;
            public T data;
            public long id = 0;
            public bool online = true;
            public bool available = true;

            public MossUser(long id = 0, string room = "", string status = "")
            {
                this.id = id;
                this.room = room;
                this.status = status;
            }

            public void Parse(string msg)
            {
                if (msg == "")
                    return;

                // FromJsonOverwrite fills only fields present in the JSON, so missing ones keep
                // their current values (online and available start true). The data field of type T
                // is filled only if JsonUtility can serialize T.
                JsonUtility.FromJsonOverwrite(msg, this);
            }

            public override string ToString() => "id:" + id + " room:" + room + "status" + status + " online:" + online + " available:" + available;
        }

    }
}
