/*
 * Runs the device side of a live XAML preview. A single shared instance connects to a server
 * through a platform backend and receives target-changed, target-updated and issues messages. It
 * turns them into a rendered Xamarin.Forms page, a status page or an error page. Initialize must
 * run first: it creates or refreshes the instance, shows the connection page and may connect
 * automatically. Each message is deserialized, put on a dispatch queue and routed by Dispatcher to
 * ProcessTargetChanged, ProcessTargetUpdate or ProcessIssuesOccurred. An update applies options,
 * App.xaml, preconditions, page XAML, sample data and resx languages in that order, and records
 * each failure as a player-scope issue that then feeds the shared Errors and Warnings lists and
 * the choice of screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Xaml;

namespace UXDivers.Gorilla
{
    /// <summary>
    ///  The Coordinator is responsible for knowing all the plugins, acting as a information 
    /// center responsible for getting information from the plugins, checking platform-specific facts 
    /// and communicating with the server, requesting commands and emitting issues
    /// </summary>
    public class Coordinator
    {
        /// <summary>
        /// Everything after the first comma of ContentPage's assembly-qualified name, trimmed. That
        /// is the Forms assembly's display name (name, version, culture, key token) without the
        /// type name.
        /// </summary>
        internal static readonly string FormsAssemblyName = typeof(ContentPage).AssemblyQualifiedName.Substring(typeof(ContentPage).AssemblyQualifiedName.IndexOf(',') + 1).Trim();
        /// <summary>
        /// Tags written into Issue.area and Issue.scope. Issues tagged ScopeRequest or ScopePlayer
        /// are the ones RemoveIssuePredicate ages out by target or sample data id, and the ones
        /// that make CanShowCurrentPage false.
        /// </summary>
        internal const string AreaXaml = "Xaml";
        private const string AreaData = "Data";
        private const string AreaGral = "Gral";
        private const string ScopeRequest = "Req";
        private const string ScopeSolution = "Sol";
        private const string ScopeServer = "Ser";
        internal const string ScopePlayer = "Player";
        
        /// <summary>
        /// A new value on each process start; it groups the two menu options that Initialize
        /// registers.
        /// </summary>
        private static readonly Guid CoordinatorCategory = Guid.NewGuid();

        /// <summary>
        /// True only for the Sol and Ser scopes; Req and Player issues do not count as general.
        /// </summary>
        internal static bool IsGeneralScope(string scope) { return scope == ScopeSolution || scope == ScopeServer; }

        /// <summary>
        /// Set by the first Initialize call and never reset. Later calls keep this object, with its
        /// backend, issues and current page, and only swap the app connector and config.
        /// </summary>
        private static Coordinator _instance;

        public static event EventHandler Initialized;

        public static Coordinator Instance => _instance;

        public static bool IsInitialized => _instance != null;

        /// <summary>
        /// Set by Sleep and cleared by WakeUp; Connect does not check it.
        /// </summary>
        public bool IsSleep { get; private set; }

        /// <summary>
        /// False when no app connector has been supplied.
        /// </summary>
        public bool IsConnectionPageDisplayed => _app?.IsConnectionPageDisplayed() ?? false;

        public Uri CurrentServerAddress => _currentServerAddress;

        /// <summary>
        /// Root for image requests. Connect sets it to the server's scheme, host and port followed
        /// by /image/.
        /// </summary>
        public Uri BaseServerUri => _baseUri;

        public event EventHandler TargetChanged;

        public event EventHandler TargetUpdatedLoaded;

        public event EventHandler<EventArgs> TargetUpdateStarted;
        public event EventHandler<TargetUpdatedEventArgs> TargetUpdateBeforeVisualUpdate;
        public event EventHandler<TargetUpdatedEventArgs> TargetUpdateCompleted;
        public event EventHandler<EventArgs> TargetUpdateCancelled;

        public event EventHandler<EventArgs> BeforeShowConnectionPage;
        public event EventHandler<EventArgs> AfterShowConnectionPage;

        public event EventHandler<ProcessingIssuesOccurredEventArgs> ProcessingIssuesOccurred;


        public event EventHandler<CommunicationStatusChangedEventArgs> CommunicationStatusChanged;
        public event EventHandler<CommunicationErrorEventArgs> CommunicationError;

        public event EventHandler<PlayerStatusChangedEventArgs> PlayerStatusChanged;

        public event EventHandler<IncompatibleServerEventArgs> IncompatibleServer;

        public event EventHandler<EventArgs> OnSleep;
        public event EventHandler<EventArgs> OnWakeUp;

        public string TargetName => _targetName;

        public string TargetPath => _targetPath;

        public string TargetProject => _targetProject;

        /// <summary>
        /// These return the live lists, not copies. ProcessMessageErrors adds to them,
        /// CleanupErrors prunes them and a Disconnected status clears them, so holders of these
        /// references see later changes.
        /// </summary>
        public List<Issue> Errors => _errors;
        public List<Issue> Warnings => _warnings;

        /// <summary>
        /// Null until a target update creates a FeatureDiscoveryHelper. It is reset to null on a
        /// target change, on every target-updated message and on disconnect.
        /// </summary>
        public IUsageRecommendations Recommendations => _recommendationHelper;

        public Config Config => _config;

        /// <summary>
        /// Reports Disconnected while no backend exists, which is also the state after
        /// BackendStatusChanged clears _backend.
        /// </summary>
        public BackendStatus CommunicationStatus => _backend?.Status ?? BackendStatus.Disconnected;

        public PlayerVisualStatus PlayerStatus
        {
            get { return _playerStatus; }
            // Raises PlayerStatusChanged with the old and new value only when the value really
            // changes. ProcessRuntimeException writes _playerStatus directly, so moving to
            // ErrorPage raises no event.
            private set
            {
                if (_playerStatus != value)
                {
                    var old = _playerStatus;
                    _playerStatus = value;

                    PlayerStatusChanged?.Invoke(this, new PlayerStatusChangedEventArgs(old, value));
                }
            }
        }

        /// <summary>
        /// Guards only the creation of _backend in Connect. The check outside the lock is a fast
        /// path; the check inside decides, so two concurrent calls cannot both obtain a backend.
        /// </summary>
        object _connectLock = new object();

        /// <summary>
        /// Private, so instances come only from Initialize. The dispatch queue is bound to
        /// Dispatcher here, and the two issue lists are created once and never replaced.
        /// </summary>
        private Coordinator(IAppConnector app, Config config)
        {
            _dispatchQueue = new DispatchQueue(Dispatcher);

            _app = app;
            _config = config;
            _pageBuilder = new PageBuilder();
            _errors = new List<Issue>();
            _warnings = new List<Issue>();
        }

        /// <summary>
        /// Creates the singleton or refreshes its connector and config, then raises Initialized and
        /// shows the connection page. It connects automatically only when AutoConnect is on and
        /// AutoDiscovery is off. It then prevents device sleep if preferences ask for it, wires
        /// culture changes to sample data, and adds the Status and Settings menu actions. The
        /// JsonLoader step throws when the platform service is missing, so a failing call stops
        /// after the connection page is shown.
        /// </summary>
        public static void Initialize(IAppConnector app, Config config)
        {
            Logger.LogVerbose("[Coordinator] Initialization started.");

            // A null config is replaced by defaults, so Config is never null after initialization.
            config = config ?? new Config();

            if (_instance == null)
                _instance = new Coordinator(app, config);
            else
            {
                _instance._app = app;
                _instance._config = config;
            }

            // Raised before any page is shown, with the instance as sender and null arguments, so
            // subscribers can attach to instance events first.
            Initialized?.Invoke(_instance, null);

            _instance.ShowConnectionPage();

            // Discovery is left to find servers itself. When no likely address is known, the
            // connection page simply stays up.
            if (_instance.Config.AutoConnect && !_instance.Config.AutoDiscovery)
            {
                var address = _instance.Config.GetMostLikelyServerAddress();
                if (address != null)
                    _instance.Connect(address, false);
            }

            if (Preferences.PreventAutoSleep)
                DependencyService.Get<IDeviceSleep>().PreventAutoSleep();

            // CultureManager needs the platform JSON loader. A missing IJsonLoader registration
            // therefore makes initialization fail here with GorillaCriticalException.
            CultureManager.Initialize(_instance.JsonLoader);
            CultureManager.Instance.CultureChanged += _instance.CultureChangedHandler;

            // Both actions run against _instance at click time, so they follow a refreshed
            // connector and config.
            ActionManager.AddMenuOption(CoordinatorCategory, "Status", (o) => {
                _instance.RequestStatusUpdate();
            }, null);
            ActionManager.AddMenuOption(CoordinatorCategory, "Settings", (o) => {
                _instance.ShowSettings();
            }, null);

            Logger.LogVerbose("[Coordinator] Initialization completed.");
        }

        /// <summary>
        /// Resolved from DependencyService on first use and cached. When no implementation is
        /// registered it throws GorillaCriticalException and stays null, so every later access
        /// tries the lookup again.
        /// </summary>
        IJsonLoader JsonLoader
        {
            get
            {
                if (_jsonLoader == null)
                {
                    _jsonLoader = DependencyService.Get<IJsonLoader>();

                    if (_jsonLoader == null)
                        throw new GorillaCriticalException(string.Format(SR.PlatformSpecificServiceNotFound, "JSONLoader"));
                }

                return _jsonLoader;
            }
        }

        /// <summary>
        /// Same lazy pattern as JsonLoader. It reads the "bindingContext" and "cultures" properties
        /// of sample data and picks culture entries.
        /// </summary>
        IJsonInspector JsonInspector
        {
            get
            {
                if (_jsonInspector == null)
                {
                    _jsonInspector = DependencyService.Get<IJsonInspector>();

                    if (_jsonInspector == null)
                        throw new GorillaCriticalException(string.Format(SR.PlatformSpecificServiceNotFound, "JSONInspector"));
                }

                return _jsonInspector;
            }
        }

        /// <summary>
        /// Resolved only when TransformXaml has a plan to run. Without client mappings, a missing
        /// registration is never noticed.
        /// </summary>
        UXDivers.Xaml.ITransformationManager Transformation
        {
            get
            {
                if (_transform == null)
                {
                    _transform = DependencyService.Get<UXDivers.Xaml.ITransformationManager>();

                    if (_transform == null)
                        throw new GorillaCriticalException(string.Format(SR.PlatformSpecificServiceNotFound, "TransformationManager"));
                }

                return _transform;
            }
        }
        /// <summary>
        /// Only logs when no app connector exists. Otherwise it awaits the connector's alert with
        /// the OK caption.
        /// </summary>
        internal async Task DisplayInfoDialog(string title, string message)
        {
            Logger.LogVerbose("[Coordinator] Display info dialog requested. Title '{0}'. Message '{1}'", title, message);

            if (_app != null)
                await _app.DisplayAlert(title, message, SR.AlertOkCaption);

            Logger.LogVerbose("[Coordinator] Display info dialog done.");
        }

        /// <summary>
        /// Returns false when a backend already exists, connected or still connecting; the caller
        /// must Disconnect first. Otherwise it obtains a backend, attaches status, error, assembly
        /// and compatibility handlers, and starts the connection with the configured forced
        /// transports. It registers the three message handlers, may remember the address in
        /// preferences, and derives the image base URI. Returns true once the connection has been
        /// started, not once it is established.
        /// </summary>
        public bool Connect(Uri serverAddress, bool userRequested)
        {
            Logger.LogVerbose("[Coordinator] Connect requested to '{0}'. User requested='{1}'", serverAddress, userRequested);

            if (_backend != null)
                return false;

            lock (_connectLock)
            {
                if (_backend != null)
                    return false;

                _backend = DependencyService.Get<IBackend>();
            }

            // A missing IBackend registration throws. Because _backend is then null, a later
            // Connect can try again.
            if (_backend == null)
                throw new GorillaCriticalException(string.Format(SR.PlatformSpecificServiceNotFound, "Backend"));

            // These handlers are detached again in BackendStatusChanged when the status becomes
            // Disconnected, so each backend instance carries its own subscriptions.
            _backend.StatusChanged += BackendStatusChanged;
            _backend.ErrorOccurred += BackendErrorOccurred;
            _backend.KnownAssembliesRequested += BackendKnownAssembliesRequested;
            _backend.IncompatibleServer += IncompatibleServerVersionHandler;

            // Recorded before connecting so CommunicationStatusChanged can report the address for
            // every status change.
            _currentServerAddress = serverAddress;
            _backend.Connect(serverAddress, Config.ForceTransports, userRequested);

            // Message names map to handlers that deserialize the JSON text and enqueue the result
            // on _dispatchQueue.
            _backend.On<string>("targetChanged", TargetChangedMessageHandler);
            _backend.On<string>("targetUpdated", TargetUpdatedMessageHandler);
            _backend.On<string>("issuesOccurred", IssuesOccurredMessageHandler);

            // Storing the address is optional, and a failure is only logged, so a preferences
            // error never stops the connection.
            if (this.Config.RememberLastConnectedServerAddress)
            {
                try
                {
                    Preferences.SetValue(Config.LastConnectedServerAddressKey, serverAddress.AbsoluteUri);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, SR.UnableToStoreLastConnectedAddress);
                }
            }
            
            _baseUri = new Uri(serverAddress, "/image/");

            Logger.LogVerbose("[Coordinator] Connect completed'.");
            return true;
        }

        /// <summary>
        /// Turns off AutoConnect so the player does not reconnect to the same incompatible server,
        /// disconnects without marking it as user requested, then forwards the event with the
        /// backend as sender.
        /// </summary>
        void IncompatibleServerVersionHandler(object sender, IncompatibleServerEventArgs e)
        {
            Logger.LogVerbose("[Coordinator] Incompatible Server Version'.");

            _config.AutoConnect = false;
            Disconnect(false);

            if (IncompatibleServer != null)
                IncompatibleServer(sender, e);
        }

        /// <summary>
        /// Builds and caches the list of assemblies whose types may be described to the server. The
        /// Forms core assembly is at index 0 and the assembly of double is at index 1, followed by
        /// the config's KnownAssemblies in order, without duplicates and without those two. The
        /// result is cached on first call, so later changes to Config.KnownAssemblies are ignored.
        /// </summary>
        internal Assembly[] GetKnownAssemblies()
        {
            if (_knownAssemblies == null)
            {
                Logger.LogVerbose("[Comm] Processing list of known assemblies.");

                var whatIsKnown = this.Config.KnownAssemblies;

                var core = FormsFacts.CoreAssembly;
                var builtin = typeof(double).GetTypeInfo().Assembly;

                // Sized for the worst case and trimmed below. For known = [A, core, A, B] the loop
                // keeps A and B, pos ends at 4, and the six-slot array becomes [core, builtin, A,
                // B].
                var processArray = new Assembly[2 + whatIsKnown.Length];
                processArray[0] = FormsFacts.CoreAssembly;
                processArray[1] = builtin;

                var pos = 2;
                for (int idx = 0; idx < whatIsKnown.Length; idx++)
                {
                    var assembly = whatIsKnown[idx];

                    if (assembly == core || assembly == builtin)
                        continue;

                    // Compares only with earlier entries, so the first occurrence of an assembly
                    // is the one kept.
                    var hasDup = false;
                    for (int cmpIdx = 0; cmpIdx < idx; cmpIdx++)
                        if (assembly == whatIsKnown[cmpIdx])
                        {
                            hasDup = true;
                            break;
                        }

                    if (!hasDup)
                        processArray[pos++] = assembly;
                }

                // Trims only when something was skipped; otherwise the array is used as is.
                if (pos != processArray.Length)
                {
                    var trimmedArray = new Assembly[pos];
                    Array.Copy(processArray, trimmedArray, pos);
                    processArray = trimmedArray;
                }

                _knownAssemblies = processArray;

                Logger.LogVerbose("[Comm] Ended processing list of known assemblies.");
            }

            return _knownAssemblies;
        }

        /// <summary>
        /// Answers the server's question about which local assemblies and types it needs. Each
        /// known assembly goes through ProcessKnownAssembly in cache order, and the result is sent
        /// back as two parallel arrays. Any failure reports the exception, turns off AutoConnect
        /// and disconnects, because the server cannot work without this answer.
        /// </summary>
        private void BackendKnownAssembliesRequested(object sender, BackendKnownAssembliesEventArgs e)
        {
            Logger.LogVerbose("[Comm] Start known assemblies analysis.");

            try
            {
                GAssembly[] newLocalAssemblies = null;
                string[] newLocalAssembliesTypes = null;

                var serverKnownAssemblies = e.Assemblies;

                var processArray = GetKnownAssemblies();
                for (int assemblyIdx = 0; assemblyIdx < processArray.Length; assemblyIdx++)
                {
                    var assembly = processArray[assemblyIdx];
                    // Index 0 is always the Forms core assembly from GetKnownAssemblies, so only
                    // that one is inspected as Forms.
                    ProcessKnownAssembly(assembly, assemblyIdx == 0, serverKnownAssemblies, ref newLocalAssemblies, ref newLocalAssembliesTypes);
                }

                Logger.LogVerbose("[Comm] Ended known assemblies analysis.");

                // Entry i of the first array names an assembly; entry i of the second holds its
                // extracted types, or null when the server already has them.
                e.Respond(newLocalAssemblies, newLocalAssembliesTypes);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Context information request");
                UnhandledExceptionReporter.ReportException(SR.BuildingContextInformationResponseError, ex).Forget();
                GorillaCriticalException.ElevateIfCritical(ex);

                _config.AutoConnect = false;
                this.Disconnect(false);
            }
        }

        /// <summary>
        /// The Forms heuristic is tried first, and the config's discriminator only when it says no.
        /// </summary>
        private bool IsImagePropertyAnalyzerWithForms(PropertyInfo info)
        {
            if (FormsFacts.IsFormsImagePropertyHeuristic(info))
                return true;

            return IsImagePropertyAnalyzer(info);
        }

        private bool IsImagePropertyAnalyzer(PropertyInfo info)
        {
            // False when there is no config, no discriminator, or the discriminator returns false.
            return this.Config?.IsImagePropertyDiscriminator?.Invoke(info) == true;
        }

        /// <summary>
        /// Describes one assembly and appends it to the two parallel result arrays. When the server
        /// already has types for this name and version, types stay null. Otherwise the assembly is
        /// inspected and its types serialized. For Forms, the version is then refined from what the
        /// inspector found, and the types are dropped again if the server knows the refined
        /// version.
        /// </summary>
        private void ProcessKnownAssembly(Assembly assembly, bool isForms, GAssemblySupport[] serverKnownAssemblies, ref GAssembly[] newLocalAssemblies, ref string[] newLocalAssembliesTypes)
        {
            var assemblyName = assembly.GetName();
            var version = new GVersion(assemblyName.Version);
            Logger.LogVerbose("[Comm] Before processing assembly {0} (ver: {1}).", assemblyName, version);

            bool hasTypes = HasTypesForAssembly(assemblyName, version, serverKnownAssemblies);

            string types = null;
            if (!hasTypes)
            {
                Logger.LogVerbose("[Comm] Types not known for assembly {0}.", assemblyName);

                // The Forms image heuristic applies to the Forms assembly, or to every assembly
                // when UseIsImagePropertyHeuristic is set; otherwise only the config discriminator
                // decides. Data template restrictions are computed for Forms only.
                var imageAnalyzer = isForms || this.Config.UseIsImagePropertyHeuristic ? (Func<PropertyInfo, bool>)IsImagePropertyAnalyzerWithForms : IsImagePropertyAnalyzer;
                var restrictionAnalyzer = isForms ? (Func<Type, PropertyInfo, DataTemplateRestriction>)FormsFacts.GetRestriction : null;

                var inspectorState = new InspectorState(isForms, imageAnalyzer, restrictionAnalyzer);

                Logger.LogVerbose("[Comm] Before extracting types for assembly {0}.", assemblyName);

                types = AssemblyInspector.ExtractAssembly(assembly, inspectorState, true);

                // For Forms, the version from the assembly name is replaced by what the inspector
                // detected, so servers can match on the more precise value.
                if (isForms)
                {
                    bool full;
                    var newForms = inspectorState.GetFormsVersion(out full);
                    // The last element is the version and all earlier elements become qualifiers.
                    // For [q1, q2, v] the qualifiers are [q1, q2]; a single element gives no
                    // qualifiers.
                    var qualifiers = newForms.Length == 1 ? null : new string[newForms.Length - 1];
                    if (qualifiers != null)
                        Array.Copy(newForms, qualifiers, newForms.Length - 1);

                    version = new GVersion(newForms[newForms.Length - 1], qualifiers, full);
                    // If the server knows the refined version, the extracted types are discarded
                    // and null is sent instead.
                    if (HasTypesForAssembly(assemblyName, version, serverKnownAssemblies))
                        types = null;
                }

                Logger.LogVerbose("[Comm] After extracting types for assembly {0}.", assemblyName);
            }
            else
            {
                Logger.LogVerbose("[Comm] Types known for assembly {0}.", assemblyName);
            }

            // Both arrays grow by one on each call, and this assembly is written to the last slot,
            // so names and types always share an index. The first call creates one-element arrays.
            if (newLocalAssemblies == null)
            {
                newLocalAssemblies = new GAssembly[1];
                newLocalAssembliesTypes = new string[1];
            }
            else
            {
                var newArray = new GAssembly[newLocalAssemblies.Length + 1];
                Array.Copy(newLocalAssemblies, newArray, newLocalAssemblies.Length);
                newLocalAssemblies = newArray;

                var newArrayTypes = new string[newLocalAssembliesTypes.Length + 1];
                Array.Copy(newLocalAssembliesTypes, newArrayTypes, newLocalAssembliesTypes.Length);
                newLocalAssembliesTypes = newArrayTypes;
            }

            newLocalAssemblies[newLocalAssemblies.Length - 1] = new GAssembly(assemblyName.Name, version, assemblyName.FullName);
            newLocalAssembliesTypes[newLocalAssembliesTypes.Length - 1] = types;
        }

        /// <summary>
        /// True when any server entry has exactly this simple name and reports support for the
        /// version. A null server list means the server knows nothing.
        /// </summary>
        private static bool HasTypesForAssembly(AssemblyName assemblyName, GVersion assemblyVersion, GAssemblySupport[] serverKnownAssemblies)
        {
            if (serverKnownAssemblies != null)
            {
                for (int idx = 0; idx < serverKnownAssemblies.Length; idx++)
                {
                    var known = serverKnownAssemblies[idx];
                    if (known.name == assemblyName.Name && known.HasVersion(assemblyVersion))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns off AutoConnect so a failing server is not retried automatically, then republishes
        /// the error wrapped in CommunicationErrorEventArgs.
        /// </summary>
        void BackendErrorOccurred(object sender, BackendErrorEventArgs e)
        {
            Logger.LogVerbose("[Coordinator] Backend error occurred.");

            _config.AutoConnect = false;
            CommunicationError?.Invoke(this, new CommunicationErrorEventArgs(e));
        }

        /// <summary>
        /// Async void status handler. On Connected, pending exceptions are sent first, subscribers
        /// are notified, and then the current target is fetched. On Disconnected, handlers are
        /// detached, issues and recommendations are cleared and _backend is dropped so Connect can
        /// create a fresh one, and the connection page returns if it is not already up.
        /// </summary>
        async void BackendStatusChanged(object sender, BackendStatusChangedEventArgs e)
        {
            Logger.LogVerbose("Backend statatus changed {0}", e.NewStatus.ToString());

            if (e.NewStatus == BackendStatus.Connected)
            {
                await UnhandledExceptionReporter.CheckForPendingExceptions();
            }

            if (e.NewStatus == BackendStatus.Disconnected)
            {
                _backend.ErrorOccurred -= BackendErrorOccurred;
                _backend.StatusChanged -= BackendStatusChanged;
                _backend.KnownAssembliesRequested -= BackendKnownAssembliesRequested;
                _backend.IncompatibleServer -= IncompatibleServerVersionHandler;

                _errors.Clear();
                _warnings.Clear();
                _recommendationHelper = null;

                _backend = null;

                if (!_app.IsConnectionPageDisplayed())
                    ShowConnectionPage();
            }

            // Raised after the cleanup above, so on Disconnected handlers already see
            // CommunicationStatus as Disconnected and empty issue lists.
            CommunicationStatusChanged?.Invoke(this, new CommunicationStatusChangedEventArgs(_currentServerAddress, e));

            // Runs after subscribers were told about the connection, so they see the status change
            // before any target events.
            if (e.NewStatus == BackendStatus.Connected)
            {
                await TryLoadingTarget();
            }
        }

        /// <summary>
        /// Fetches the server's current target as one combined payload so a freshly connected
        /// player shows it without waiting for a change. A null payload does nothing. Otherwise, on
        /// the main thread, it applies the target change and then the update. Any failure shows the
        /// error page.
        /// </summary>
        async Task TryLoadingTarget()
        {
            Logger.LogVerbose("[Coordinator] Try loading target.");

            try
            {
                var payload = await _backend.Get<CombinedPayload>("/api/target/output");
                if (payload != null)
                {
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        ProcessTargetChanged(payload.name, payload.path, payload.project, payload);

                        // Null errors and a non-empty errors array both skip the update; only an
                        // explicit empty array leads to rendering the page.
                        if (payload.errors != null && payload.errors.Length == 0)
                        {
                            ProcessTargetUpdate(payload);
                        }
                    });
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Try loading target");
                ProcessRuntimeException(exception);
                GorillaCriticalException.ElevateIfCritical(exception);
            }

            Logger.LogVerbose("[Coordinator] Try loading target completed.");
        }

        /// <summary>
        /// Sets the status first, which raises PlayerStatusChanged. It then raises
        /// BeforeShowConnectionPage, asks the connector to present the page through the main-thread
        /// helper, and raises AfterShowConnectionPage when that call returns.
        /// </summary>
        private void ShowConnectionPage()
        {
            Logger.LogVerbose("[Coordinator] Show Connection Page.");

            PlayerStatus = PlayerVisualStatus.ConnectionPage;

            BeforeShowConnectionPage?.Invoke(this, null);

            DeviceExtensions.InvokeOnMainThreadWaiting(_app.PresentConnectionPage);

            AfterShowConnectionPage?.Invoke(this, null);

            Logger.LogVerbose("[Coordinator] Show connection page completed.");
        }

        /// <summary>
        /// A user request turns off AutoConnect even when nothing is connected. With no backend, or
        /// one already Disconnected, nothing else happens. Cleanup is not done here but in
        /// BackendStatusChanged when the backend reports Disconnected.
        /// </summary>
        public void Disconnect(bool userRequested)
        {
            Logger.LogVerbose("[Coordinator] Disconnect requested (user requested {0}).", userRequested);

            if (userRequested)
                _config.AutoConnect = false;

            if (_backend == null || _backend.Status == BackendStatus.Disconnected)
                return;

            _backend.Disconnect(userRequested);
            Logger.LogVerbose("[Coordinator] Disconnect requested.");
        }

        /// <summary>
        /// Always turns off AutoConnect and disconnects any live backend as not user requested.
        /// OnSleep is raised from the finally block, so it fires even on the early return.
        /// </summary>
        public void Sleep()
        {
            Logger.LogVerbose("[Coordinator] On Sleep.");
            try
            {
                IsSleep = true;

                _config.AutoConnect = false;

                if (_backend == null || _backend.Status == BackendStatus.Disconnected)
                    return;

                this.Disconnect(false);
            }
            finally
            {
                Logger.LogVerbose("[Coordinator] On Sleep completed.");
                OnSleep?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Only clears IsSleep and raises OnWakeUp. It does not turn AutoConnect back on or
        /// reconnect.
        /// </summary>
        public void WakeUp()
        {
            Logger.LogVerbose("[Coordinator] On WakeUp.");
            IsSleep = false;
            OnWakeUp?.Invoke(this, null);
            Logger.LogVerbose("[Coordinator] On WakeUp completed.");
        }

        /// <summary>
        /// False without a backend; otherwise the backend's own result.
        /// </summary>
        public async Task<bool> ReportError(string jsonReport)
        {
            return _backend != null && await _backend.ReportError(jsonReport);
        }

        public async Task<bool> DumpLog(List<string> log)
        {
            return _backend != null && await _backend.DumpLog(log);
        }

        /// <summary>
        /// Needs a built page and no Req or Player error. Issues in other scopes do not block
        /// showing the page.
        /// </summary>
        public bool CanShowCurrentPage => _currentPage != null && !Errors.Any(iss => iss.scope == ScopeRequest || iss.scope == ScopePlayer);

        /// <summary>
        /// Does nothing while either status page is already up. Presentation is queued on the main
        /// thread, but PlayerStatus changes right away, before the page appears.
        /// </summary>
        public void RequestStatusUpdate()
        {
            if (PlayerStatus != PlayerVisualStatus.StatusPage && PlayerStatus != PlayerVisualStatus.StatusPageWaitingIssuesFixes)
            {
                Device.BeginInvokeOnMainThread(() => _app.PresentStatusPage(true));
                PlayerStatus = PlayerVisualStatus.StatusPage;
            }
        }

        /// <summary>
        /// Settings are presented like the status page and record the StatusPage status, so a
        /// second request is ignored while either is up.
        /// </summary>
        public void ShowSettings()
        {
            if (PlayerStatus != PlayerVisualStatus.StatusPage && PlayerStatus != PlayerVisualStatus.StatusPageWaitingIssuesFixes)
            {
                Device.BeginInvokeOnMainThread(() => _app.PresentSettingsPage());
                PlayerStatus = PlayerVisualStatus.StatusPage;
            }
        }

        void CultureChangedHandler(object sender, CultureChangedEventArgs e)
        {
            UpdateSampleDataForCulture(e.Culture, e.IsDefault);
        }

        /// <summary>
        /// Binds sample data for a culture to the current page, or to the connector's page when
        /// none was built here. It starts from the default sample data, then for a non-default
        /// culture looks for an exact key in the cultures object and then for the part before the
        /// dash. Returns false only when no page is available.
        /// </summary>
        private bool UpdateSampleDataForCulture(string culture, bool isDefault)
        {
            var currentPage = this._currentPage ?? _app.GetCurrentPage();
            if (currentPage == null)
                return false;

            object resolvedData = this._currentSampleData;
            if (resolvedData != null) // default culture / data
                Logger.LogVerbose("[Coordinator] Assumming default sample data will be used.");

            // For culture "es-UY" the lookup tries "es-UY", then "es". A culture without a dash
            // gets only the exact lookup, and anything not found keeps the default data.
            if (!isDefault && !string.IsNullOrEmpty(culture))
            {
                var cultures = this._currentSampleDataCultures;
                if (cultures != null)
                {
                    var specific = JsonInspector.GetProperty(cultures, culture);

                    if (specific == null)
                    {
                        var idxTag = culture.IndexOf('-');
                        if (idxTag != -1)
                            specific = JsonInspector.GetProperty(cultures, culture.Substring(0, idxTag));
                    }

                    if (specific != null)
                        resolvedData = specific;
                }
                else
                {
                    Logger.LogVerbose("[Coordinator] No culture specific sample data found.");
                }

            }

            // The resolved value is assigned even when null, so missing data clears an earlier
            // binding context.
            currentPage.BindingContext = resolvedData;

            var navigationPageType = typeof(NavigationPage);
            // NavigationPage.GetTitleView is found by reflection and skipped when absent. A title
            // view without its own binding context gets the page's, so bindings in the navigation
            // bar use the same data.
            var getTitleView = navigationPageType.GetRuntimeMethod("GetTitleView", new[] { typeof(BindableObject) });
            if (getTitleView != null)
            {
                var title = (View)getTitleView.Invoke(navigationPageType, new[] { currentPage });
                if (title != null && title.BindingContext == null)
                    title.BindingContext = currentPage.BindingContext;
            }

            return true;
        }

        public void ShowCurrentPage()
        {
            ShowCurrentPage(null);
        }

        /// <summary>
        /// Applies the stored App.xaml dictionary and binds sample data for the current language.
        /// When the options ask for it, the page is wrapped in a navigation page. Languages are
        /// restored. The connector then shows the page and calls back. Setup failures show the
        /// error page and raise TargetUpdateCancelled; display failures are handled the same way
        /// inside the callback. On success the status becomes Page, TargetUpdateCompleted is raised
        /// and the feature discovery assistant runs.
        /// </summary>
        private void ShowCurrentPage(FeatureDiscoveryHelper featureDiscovery)
        {
            Logger.LogVerbose("[Coordinator] Show current page requested.");

            _app.SetAppXaml(_currentAppXamlResourceDictionary);

            var page = _currentPage;

            try
            {
                string currentLanguage;
                bool isDefault;
                CultureManager.Instance.GetCurrentLanguage(out currentLanguage, out isDefault);
                UpdateSampleDataForCulture(currentLanguage, isDefault);

                if (_currentOptions != null && _currentOptions.withinNavigationPage)
                {
                    Logger.LogVerbose("[Coordinator] Wrapping page within navigation page.");

                    // A custom wrapper from the config takes priority and receives the unwrapped
                    // page; a page that is already a NavigationPage is left as is.
                    var pageWrapper = this.Config?.CustomPageWrapper;
                    if (pageWrapper != null)
                    {
                        Logger.LogVerbose("[Coordinator] Using custom page wrapper.");
                        page = pageWrapper(_currentPage);
                    }
                    else if (!(_currentPage is NavigationPage))
                    {
                        Logger.LogVerbose("[Coordinator][Navigation] About to create NavigationPage.");

                        if (_currentOptions.navigationPageClass != null)
                        {
                            // The class name must resolve through Type.GetType without throwing;
                            // an unknown name falls back to the Forms NavigationPage.
                            var type = Type.GetType(_currentOptions.navigationPageClass, false);
                            if (type != null)
                            {
                                Logger.LogVerbose("[Coordinator][Navigation] Custom NavigationPageClass {0} will be used.", _currentOptions.navigationPageClass);

                                NavigationPage nav;
                                try
                                {
                                    // The constructor taking the root page is tried first. If that
                                    // throws, for example because no such constructor exists, the
                                    // parameterless constructor is used and the page is pushed.
                                    nav = (NavigationPage)Activator.CreateInstance(type, page);
                                }
                                catch (Exception)
                                {
                                    nav = (NavigationPage)Activator.CreateInstance(type);
                                    // Forget is called only when the push is still running; a push
                                    // that completed synchronously needs nothing more.
                                    var push = nav.PushAsync(page);
                                    if (!push.IsCompleted)
                                        push.Forget();
                                }

                                page = nav;
                            }
                            else
                            {
                                Logger.LogVerbose("[Coordinator][Navigation] Custom NavigationPageClass {0} not found, using Forms NavigationPage.", _currentOptions.navigationPageClass);

                                page = new NavigationPage(_currentPage);
                            }
                        }
                        else
                        {
                            Logger.LogVerbose("[Coordinator][Navigation] Wrapping page within Xamarin.Forms.NavigationPage.");

                            page = new NavigationPage(_currentPage);
                        }
                    }
                }

                // Languages are applied after the data binding above; null keeps whatever
                // CultureManager already has.
                if (this._currentLanguages != null)
                    CultureManager.Instance.SetLanguages(this._currentLanguages);
            }
            catch (Exception ex)
            {
                // The status page is not involved: setup failures show the error page and end this
                // update as cancelled.
                Logger.LogError(ex, "Show current page / setup");
                ProcessRuntimeException(SR.PageRenderingError, ex).Forget();

                if (TargetUpdateCancelled != null)
                {
                    Logger.LogVerbose("[Coordinator] Notifing TargetUpdateCancelled.");
                    TargetUpdateCancelled(this, null);
                }

                GorillaCriticalException.ElevateIfCritical(ex);
                return;
            }

            // Raised with the final page, wrapped or not, before the connector shows it.
            if (TargetUpdateBeforeVisualUpdate != null)
            {
                Logger.LogVerbose("[Coordinator] Notifing TargetUpdateBeforeVisualUpdate.");
                TargetUpdateBeforeVisualUpdate(this, new TargetUpdatedEventArgs(page));
            }

            Logger.LogVerbose("[Coordinator] About to display page.");
            // Runs when the connector finishes showing the page, with a non-null exception on
            // failure. The status only becomes Page on success.
            _app.Show(page, async (ex) =>
            {
                if (ex != null)
                {
                    Logger.LogVerbose("[Coordinator] Exception '{0}' occurred while displaying page.", ex.Message);

                    ProcessRuntimeException(SR.PageRenderingError, ex).Forget();
                    if (TargetUpdateCancelled != null)
                    {
                        Logger.LogVerbose("[Coordinator] Notifing TargetUpdateCancelled.");
                        TargetUpdateCancelled(this, null);
                    }
                    GorillaCriticalException.ElevateIfCritical(ex);
                    return;
                }

                PlayerStatus = PlayerVisualStatus.Page;
                if (TargetUpdateCompleted != null)
                {
                    Logger.LogVerbose("[Coordinator] Notifing TargetUpdateCompleted.");
                    TargetUpdateCompleted(this, new TargetUpdatedEventArgs(page));
                }

                // The assistant runs only after a successful display. The public ShowCurrentPage
                // passes none, so it runs only for updates from ProcessTargetUpdate.
                if (featureDiscovery != null)
                {
                    Logger.LogVerbose("[Coordinator] Invoking Feature Discovery Assistant.");
                    await featureDiscovery.Assist(_app);
                }

                Logger.LogVerbose("[Coordinator] Display page completed");

            });
        }

        /// <summary>
        /// Handler for _dispatchQueue. It routes each queued message by payload type to the update,
        /// target change or issues path, and ignores any other type.
        /// </summary>
        void Dispatcher(ServerMessage message)
        {
            var updatePayload = message.Payload as UpdatePayload;

            if (updatePayload != null)
            {
                ProcessTargetUpdate(updatePayload);
                return;
            }

            var changePayload = message.Payload as ChangePayload;

            if (changePayload != null)
            {
                ProcessTargetChanged(changePayload.name, changePayload.path, changePayload.project, changePayload);
                return;
            }

            var issuesPayload = message.Payload as ReportIssuesPayload;

            if (issuesPayload != null)
            {
                ProcessIssuesOccurred(issuesPayload);
            }
        }

        /// <summary>
        /// Ignores the message unless the backend is Connected and the text is non-empty. A
        /// deserialization failure shows the error page without elevation.
        /// </summary>
        async Task TargetChangedMessageHandler(string payloadValue)
        {
            Logger.LogVerbose("[Coordinator] Target Changed Message received.");

            if (_backend.Status == BackendStatus.Connected && !string.IsNullOrEmpty(payloadValue))
            {
                try
                {
                    var payload = JsonConvert.DeserializeObject<ChangePayload>(payloadValue);
                    await _dispatchQueue.Queue(new ServerMessage(payload));
                }
                catch (Exception exception)
                {
                    Logger.LogError(exception, "Target update deserialization");
                    ProcessRuntimeException(SR.ParseTargetChangedPayloadError, exception).Forget();
                }
            }

            Logger.LogVerbose("[Coordinator] Target Changed Message completed.");
        }

        /// <summary>
        /// Records the new target's name, path and project, then drops the sample data, issues for
        /// files the payload reprocessed, and recommendations. The true flag makes the next
        /// CleanupErrors skip its stale-issue pass once. TargetChanged is raised last with null
        /// arguments.
        /// </summary>
        private void ProcessTargetChanged(string name, string path, string project, PayloadBase payload)
        {
            Logger.LogVerbose("[Coordinator] Processing Target Changed.");

            _targetName = name;
            _targetPath = path;
            _targetProject = project;
            // Only the default sample data is cleared; _currentSampleDataCultures stays until the
            // next data-affecting update.
            _currentSampleData = null;

            try
            {
                CleanupErrors(payload, targetChanged: true);

                _recommendationHelper = null;

                if (TargetChanged != null)
                {
                    Logger.LogVerbose("[Coordinator] Notifing target changed.");

                    TargetChanged(this, null);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Target update / Process Target");
                ProcessRuntimeException(SR.ParseTargetChangedPayloadError, exception).Forget();
                GorillaCriticalException.ElevateIfCritical(exception);
            }

            Logger.LogVerbose("[Coordinator] Processing Target Changed completed.");
        }

        /// <summary>
        /// Unlike the target handlers, this one does not check the connection status. An empty text
        /// or a null deserialized payload is dropped.
        /// </summary>
        async Task IssuesOccurredMessageHandler(string payloadValue)
        {
            Logger.LogVerbose("[Coordinator] Issues occurred message handler {0}.", payloadValue);

            if (!string.IsNullOrEmpty(payloadValue))
            {
                try
                {
                    var payload = JsonConvert.DeserializeObject<ReportIssuesPayload>(payloadValue);

                    if (payload != null)
                    {
                        await _dispatchQueue.Queue(new ServerMessage(payload));
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Issues occurred deserialization");
                    ProcessRuntimeException(SR.ParseIssuesMessagePayloadError, ex).Forget();
                }
            }

            Logger.LogVerbose("[Coordinator] Issues occurred message handler completed.");
        }

        /// <summary>
        /// Merges reported issues into the shared lists. When configured, it moves to the status
        /// page that waits for fixes, unless a status page is already up. The return skips only the
        /// completion log.
        /// </summary>
        private void ProcessIssuesOccurred(PayloadBase payload)
        {
            Logger.LogVerbose("[Coordinator] Processing Issues occurred.");

            try
            {
                bool switchToErrorPage;
                bool errorOccurred;
                bool warningOccurred;

                this.ProcessMessageErrors(payload, out switchToErrorPage, out errorOccurred, out warningOccurred);

                // The status page is presented on the main thread while PlayerStatus changes
                // immediately.
                if (switchToErrorPage)
                {
                    if (PlayerStatus != PlayerVisualStatus.StatusPageWaitingIssuesFixes && PlayerStatus != PlayerVisualStatus.StatusPage)
                    {
                        Device.BeginInvokeOnMainThread(() => _app.PresentStatusPage(false));
                        PlayerStatus = PlayerVisualStatus.StatusPageWaitingIssuesFixes;
                    }

                    return;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Issues occurred / Processing issues");
                ProcessRuntimeException(SR.ParseIssuesMessagePayloadError, exception).Forget();
                GorillaCriticalException.ElevateIfCritical(exception);
            }

            Logger.LogVerbose("[Coordinator] Processing Issues occurred completed.");
        }

        /// <summary>
        /// Clears recommendations before deserializing, so a payload that fails to parse still
        /// leaves them empty. Only Connected backends and non-empty text are handled.
        /// </summary>
        private async Task TargetUpdatedMessageHandler(string payloadValue)
        {
            Logger.LogVerbose("[Coordinator] Target updated message handler.");

            if (_backend.Status == BackendStatus.Connected && !string.IsNullOrEmpty(payloadValue))
            {
                try
                {
                    _recommendationHelper = null;

                    var payload = JsonConvert.DeserializeObject<UpdatePayload>(payloadValue);
                    await _dispatchQueue.Queue(new ServerMessage(payload));
                }
                catch (Exception exception)
                {
                    Logger.LogError(exception, "Target update deserialization");
                    ProcessRuntimeException(SR.ParseTargetUpdatedPayloadError, exception).Forget();
                    GorillaCriticalException.ElevateIfCritical(exception);
                }
            }

            Logger.LogVerbose("[Coordinator] Target updated message handler completed.");
        }

        /// <summary>
        /// Returns the first client entry from the current options whose kind equals
        /// Config.ClientKindId, or null when there are no options, no clients or no match.
        /// </summary>
        private ClientSpecifics GetClientSpecifics()
        {
            if (_currentOptions != null && _currentOptions.clients != null)
            {
                foreach (var client in _currentOptions.clients)
                    if (client.kind == this.Config.ClientKindId)
                        return client;
            }

            return null;
        }

        private enum TransformationContext
        {
            AppXaml,
            Precondition,
            PageXaml
        }

        /// <summary>
        /// The plan is cleared unless this player's client specifics have mappings. The context
        /// argument is not used.
        /// </summary>
        private void UpdateTransformationPlan(TransformationContext context)
        {
            _transformPlan = null;
            var specifics = GetClientSpecifics();

            if (specifics != null)
            {
                Logger.LogVerbose("[Coordinator] Client specific configuration found.");

                var mapping = specifics.mappings;
                if (mapping != null)
                {
                    Logger.LogVerbose("[Coordinator] Creating Transformation plan to perform class mappings.");

                    // A fresh plan is built on every call, so mappings always come from the latest
                    // parsed options.
                    _transformPlan = new TransformationPlan();
                    _transformPlan.AddStage("Type Mapping", new ITransformation[] { new ObjectMappingTransformation(mapping) }, -1);
                    return;
                }
                else
                    Logger.LogVerbose("[Coordinator] No client specific configuration found.");

                _transformPlan = null;
            }
        }

        /// <summary>
        /// The plan is read once into a local. Without a plan the text passes through untouched and
        /// the transformation service is not needed.
        /// </summary>
        private string TransformXaml(string xaml)
        {
            var plan = _transformPlan;
            if (plan == null)
            {
                Logger.LogVerbose("[Coordinator] No XAML transformation performed.");
                return xaml;
            }
            else
            {
                Logger.LogVerbose("[Coordinator] About to perform XAML transformations.");
                return Transformation.Process(xaml, plan);
            }
        }

        /// <summary>
        /// For each assembly name the server bans, loads the assembly on a background task,
        /// describes it as a non-Forms assembly and reports the result as "playerAssembliesReport"
        /// if the backend is still Connected. A failure for one name is logged and the next is
        /// tried. The task is not awaited, so the update goes on at once.
        /// </summary>
        private void CheckBannedAssemblies(string[] assemblyNames)
        {
            if (assemblyNames == null || assemblyNames.Length == 0)
                return;

            Task.Run(async delegate
            {
                try
                {
                    // An empty server list makes HasTypesForAssembly false for every entry, so
                    // types are always extracted.
                    var serverKnownAssemblies = new GAssemblySupport[0];
                    GAssembly[] newLocalAssemblies = null;
                    string[] newLocalAssembliesTypes = null;

                    for (int idx = 0; idx < assemblyNames.Length; idx++)
                    {
                        try
                        {
                            var assembly = Assembly.Load(new AssemblyName(assemblyNames[idx]));
                            if (assembly == null)
                                Logger.LogInfo("[Coordinator] Assembly {0} unknown.", assemblyNames[idx]);
                            else
                                ProcessKnownAssembly(assembly, false, serverKnownAssemblies, ref newLocalAssemblies, ref newLocalAssembliesTypes);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "[Coordinator] Exception ocurred while processing banned assembly " + assemblyNames[idx]);
                        }
                    }

                    // The backend is read once into a local so a concurrent disconnect cannot swap
                    // it between the check and the emit.
                    var localBackend = this._backend;
                    if (newLocalAssemblies != null && localBackend.Status == BackendStatus.Connected)
                    {
                        var payload = new AssemblyInformation(newLocalAssemblies, newLocalAssembliesTypes);
                        localBackend.Emit("playerAssembliesReport", payload);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "[Coordinator] Exception ocurred while processing banned assemblies");
                }
            });
        }

        /// <summary>
        /// Applies one update in a fixed order: options, App.xaml, preconditions and page XAML,
        /// sample data, then resx. Each stage catches its own failure and adds a ScopePlayer issue
        /// to payload.errors, so ProcessMessageErrors sees it and can switch to the status page.
        /// Then it either presents the status page, stays there, presents an empty page, refreshes
        /// only data and languages, or rebuilds and shows the page.
        /// </summary>
        private void ProcessTargetUpdate(UpdatePayload payload)
        {
            Logger.LogVerbose("[Coordinator] Processing Target updated.");

            if (TargetUpdateStarted != null)
            {
                Logger.LogVerbose("[Coordinator] Notifing TargetUpdateStarted.");

                TargetUpdateStarted(this, null);
            }

            CheckBannedAssemblies(payload.bannedAssemblies);

            Logger.LogVerbose("[Coordinator] Setting up feature discovery assistant.");
            // The helper collects data warnings, banned assemblies, exceptions and page-structure
            // findings during this update, and becomes the public Recommendations.
            var featureDiscovery = new FeatureDiscoveryHelper(payload.dataWarns);
            featureDiscovery.AddAssemblies(payload.bannedAssemblies);
            _recommendationHelper = featureDiscovery;

            // Cleared once TargetUpdateCancelled has been raised for a status-page switch, so the
            // outer catch does not raise it again.
            bool assumeSuccessOtherwise = true;

            try
            {
                // Called without the target-changed flag, so the stale-issue pass runs unless the
                // previous cleanup came from a target change.
                CleanupErrors(payload);

                if (payload.optionsAffected)
                {
                    Logger.LogVerbose("[Coordinator] Options affected {0}.", payload.options);

                    try
                    {
                        // Empty options text clears them, which turns off navigation wrapping and
                        // client mappings.
                        if (!string.IsNullOrEmpty(payload.options))
                            _currentOptions = JsonConvert.DeserializeObject<Options>(payload.options);
                        else
                            _currentOptions = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Target Update / Parsing Options");
                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(SR.PreviewOptionsDeserializationError, null, AreaData, ScopePlayer, payload.targetId));
                        UnhandledExceptionReporter.ReportException(SR.PreviewOptionsDeserializationError, ex).Forget();
                        GorillaCriticalException.ElevateIfCritical(ex);
                    }
                }
                else
                {
                    Logger.LogVerbose("[Coordinator] Options not affected.");

                }

                if (!string.IsNullOrEmpty(payload.appXaml))
                {
                    try
                    {
                        Logger.LogVerbose("[Coordinator] Before setting up App.xaml.");

                        // Rebuilt after options are parsed, so mappings from the options just
                        // received apply to App.xaml.
                        UpdateTransformationPlan(TransformationContext.AppXaml);

                        _currentAppXaml = payload.appXaml;
                        // The dictionary is stored and applied only after loading succeeds. On
                        // failure the previous dictionary stays in
                        // _currentAppXamlResourceDictionary.
                        var dictionary = new ResourceDictionary();
                        _pageBuilder.XamlLoader.LoadResourceDictionary(dictionary, TransformXaml(_currentAppXaml));
                        _app.SetAppXaml(dictionary);
                        _currentAppXamlResourceDictionary = dictionary;

                        Logger.LogVerbose("[Coordinator] After setting up App.xaml.");
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(exception, "Target Update / Setting up App.xaml");
                        
                        string summary, detail;
                        BuildXamlLoadingExceptionHumanReadableMessage(exception, null, false, out summary, out detail);
                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId));
                        UnhandledExceptionReporter.ReportException(summary, exception).Forget();

                        featureDiscovery.CheckException(exception);

                        GorillaCriticalException.ElevateIfCritical(exception);
                    }
                }
                else
                {
                    // App.xaml is cleared only when the server flags XAML as affected; otherwise
                    // an empty value keeps the previous dictionary.
                    if (payload.xamlAffected)
                    {
                        // No app xaml sent, assuming we have to clear current xaml
                        _app.SetAppXaml(null);
                        _currentAppXamlResourceDictionary = null;
                    }
                }

                // Page XAML is built only when every precondition holds. When one fails, or the
                // XAML is empty, _currentPage keeps the previous page.
                if (EvaluatePreconditions(payload.pre, payload, featureDiscovery))
                {
                    if (!string.IsNullOrEmpty(payload.xaml))
                    {
                        try
                        {
                            Logger.LogVerbose("[Coordinator] Before building XAML Page.");

                            // Rebuilt again here because precondition evaluation may have replaced
                            // the plan.
                            UpdateTransformationPlan(TransformationContext.PageXaml);

                            _currentPageXaml = payload.xaml;
                            _currentPage = _pageBuilder.BuildXamlPage(TransformXaml(_currentPageXaml), new PayloadErrorTracker(payload));

                            Logger.LogVerbose("[Coordinator] After building XAML Page.");

                            // Runs only after the page built successfully.
                            featureDiscovery.CheckPageStructure(_currentPage);
                        }
                        catch (Exception exception)
                        {
                            Logger.LogError(exception, "Target Update / Build XAML Page");

                            string summary, detail;
                            BuildXamlLoadingExceptionHumanReadableMessage(exception, null, false, out summary, out detail);
                            payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId));
                            UnhandledExceptionReporter.ReportException(summary, exception).Forget();

                            featureDiscovery.CheckException(exception);
                            
                            GorillaCriticalException.ElevateIfCritical(exception);
                        }
                    }
                }

                // Sample data is JSON whose "bindingContext" property holds the default data and
                // whose "cultures" property holds per-culture data keyed by culture name.
                if (payload.dataAffected)
                {
                    Logger.LogVerbose("[Coordinator] Data affected, start processing it.");

                    try
                    {
                        if (!string.IsNullOrEmpty(payload.data))
                        {
                            Logger.LogVerbose("[Coordinator] Before deserializing data.");

                            var dataRoot = JsonLoader.LoadObject(payload.data);
                            _currentSampleData = JsonInspector.GetProperty(dataRoot, "bindingContext");
                            _currentSampleDataCultures = JsonInspector.GetProperty(dataRoot, "cultures");

                            Logger.LogVerbose("[Coordinator] After deserializing data.");
                        }
                        else
                        {
                            // Empty data text clears both the default and culture-specific data.
                            _currentSampleData = null;
                            _currentSampleDataCultures = null;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(exception, "Target Update / Parsing Design time Data");
                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(SR.SampleDataDeserializationError, null, AreaData, ScopePlayer, payload.targetId));
                        UnhandledExceptionReporter.ReportException(SR.SampleDataDeserializationError, exception).Forget();
                        GorillaCriticalException.ElevateIfCritical(exception);
                    }
                }
                else
                {
                    Logger.LogVerbose("[Coordinator] Data not affected.");
                }

                if (payload.resxAffected)
                {
                    Logger.LogVerbose("[Coordinator] Resx affected.");

                    try
                    {
                        // Empty resx text clears the languages; ShowCurrentPage and the partial
                        // update path then leave CultureManager unchanged.
                        if (!string.IsNullOrEmpty(payload.resxData))
                            this._currentLanguages = JsonConvert.DeserializeObject<ResxLanguage[]>(payload.resxData);
                        else
                            this._currentLanguages = null;
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(exception, "Target Update / Parsing Resx");
                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(SR.PreviewResxDataDeserializationError, null, AreaData, ScopePlayer, payload.targetId));
                        UnhandledExceptionReporter.ReportException(SR.PreviewResxDataDeserializationError, exception).Forget();
                        GorillaCriticalException.ElevateIfCritical(exception);
                    }
                }
                else
                {
                    Logger.LogVerbose("[Coordinator] Resx not affected.");
                }

                
                bool switchToErrorPage;
                bool errorOccurred;
                bool warningOccurred;

                // Runs after all stages, so runtime issues added above are merged together with
                // the server's own issues.
                ProcessMessageErrors(payload, out switchToErrorPage, out errorOccurred, out warningOccurred);

                if (switchToErrorPage)
                {
                    assumeSuccessOtherwise = false;
                    if (TargetUpdateCancelled != null)
                    {
                        Logger.LogVerbose("[Coordinator] Notifing TargetUpdateCancelled.");
                        TargetUpdateCancelled(this, null);
                    }
                }
                else
                {
                    if (TargetUpdatedLoaded != null)
                    {
                        Logger.LogVerbose("[Coordinator] Notifing TargetUpdatedLoaded.");
                        TargetUpdatedLoaded(this, null);
                    }
                }

                if (switchToErrorPage)
                {
                    // The status page is presented on the calling thread here, unlike the queued
                    // presentation in ProcessIssuesOccurred.
                    if (PlayerStatus != PlayerVisualStatus.StatusPageWaitingIssuesFixes && PlayerStatus != PlayerVisualStatus.StatusPage)
                    {
                        Logger.LogVerbose("[Coordinator] Switching to error page.");

                        _app.PresentStatusPage(false);
                        PlayerStatus = PlayerVisualStatus.StatusPageWaitingIssuesFixes;
                    }

                    return;
                }
                else
                {
                    // While waiting for fixes, SwitchBackToPageBehavior decides whether a clean
                    // update returns to the page. Never keeps the status page.
                    // ErrorAndWarningCleared returns only when the server reports zero issues. Any
                    // other value returns right away.
                    if (PlayerStatus == PlayerVisualStatus.StatusPageWaitingIssuesFixes)
                    {
                        // we are waiting to auto switch back to original page...
                        switch (this.Config.SwitchBackToPageBehavior)
                        {
                            case SwitchBackToPageBehavior.Never:
                                return;

                            case SwitchBackToPageBehavior.ErrorsCleared:
                                // ErrorsCleared needs both the server's status flag and no error
                                // in the payload before going back to the page.
                                if (!payload.statusOk || (payload.errors != null && payload.errors.Length > 0)) // still error on the buildings errors status page
                                    return;
                                break;

                            case SwitchBackToPageBehavior.ErrorAndWarningCleared:
                                if (payload.issuesCount > 0) // still issues on the buildings error status page
                                    return;
                                break;
                        }
                    }

                    // An empty page is presented without changing PlayerStatus.
                    if (payload.isEmptyPage)
                    {
                        Logger.LogVerbose("[Coordinator] Presenting empty page.");

                        _app.PresentEmptyPage();
                    }
                    else if (!payload.xamlAffected && !payload.optionsAffected)
                    {   // Updating only things that do not trigger rebuilding the XAML, like sample data

                        // Neither XAML nor options changed, so the existing page is kept and only
                        // languages and sample data are reapplied.
                        if (payload.resxAffected)
                        {
                            Logger.LogVerbose("[Coordinator] Updating Resxs.");

                            if (this._currentLanguages != null)
                                CultureManager.Instance.SetLanguages(this._currentLanguages);
                        }

                        if (payload.dataAffected)
                        {
                            Logger.LogVerbose("[Coordinator] Updating data.");

                            string currentLanguage;
                            bool isDefault;
                            CultureManager.Instance.GetCurrentLanguage(out currentLanguage, out isDefault);
                            UpdateSampleDataForCulture(currentLanguage, isDefault);
                        }
                    }
                    else
                    {
                        // XAML or options changed, so the page is rebuilt, wrapped and shown with
                        // the feature discovery helper.
                        Logger.LogVerbose("[Coordinator] About to show the current page.");

                        ShowCurrentPage(featureDiscovery);
                    }
                }
            }
            catch (Exception exception)
            {
                // Shows the error page for anything the stage-level catches did not handle.
                Logger.LogError(exception, "Target Update / Process Update");
                ProcessRuntimeException(exception);

                // Raised only if no cancellation was raised earlier in this update.
                if (assumeSuccessOtherwise && TargetUpdateCancelled != null)
                {
                    TargetUpdateCancelled(this, null);
                }

                GorillaCriticalException.ElevateIfCritical(exception);
            }
        }

        
        /// <summary>
        /// Finds a precondition's assembly by simple name: the Forms core assembly, then any
        /// configured known assembly, then Assembly.Load. When loading fails it adds a ScopePlayer
        /// issue pointing at the precondition's file and returns null; the caller marks the
        /// precondition unsatisfied and records the assembly name for recommendations.
        /// </summary>
        private Assembly ResolvePreconditionAssembly(string assemblyName, Precondition precondition, UpdatePayload payload)
        {
            if (assemblyName == FormsFacts.CoreAssembly.GetName().Name)
                return FormsFacts.CoreAssembly;

            foreach (var assembly in this.Config.KnownAssemblies)
                if (assemblyName == assembly.GetName().Name)
                    return assembly;

            try
            {
                return Assembly.Load(new AssemblyName(assemblyName));
            }
            catch (Exception)
            {
                {
                    var summary = string.Format("Failed verifing type precondition. Can't find assembly {0}.", assemblyName);
                    
                    {
                        var message = string.Format("Failed verifing type precondition. Can't find assembly {0}. Consider adding it to the known assembly list of the Config object passed to gorilla SDK during initialization.", assemblyName);
                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, message, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Checks preconditions in order and stops at the first one that fails; null preconditions
        /// count as satisfied. Each failure adds an issue to payload.errors rather than throwing. A
        /// precondition can be a server-side failure, a XAML test page that must build, and a type
        /// check. For the type check, the page's TestObject resource must be assignable to a named
        /// type, and for derived types it matches, a named property must be non-null.
        /// </summary>
        private bool EvaluatePreconditions(Precondition[] preconditions, UpdatePayload payload, FeatureDiscoveryHelper featureDiscovery)
        {
            var satisfied = true;

            if (preconditions != null)
            {
                Logger.LogVerbose("[Coordinator] About to evaluate preconditions.");

                UpdateTransformationPlan(TransformationContext.Precondition);

                // The "&& satisfied" condition ends the loop at the first failure; the continue
                // after a mustFail entry therefore also ends it.
                for (int idx = 0; idx < preconditions.Length && satisfied; idx++)
                {
                    var precondition = preconditions[idx];

                    // The server already knows this precondition fails, so its issue is recorded
                    // as is.
                    if (precondition.mustFail != null)
                    {   // For Player errors, those that come from Server without retrieving the file
                        payload.errors = AddRuntimeError(payload.errors, precondition.mustFail);
                        satisfied = false;
                        continue;
                    }

                    try
                    {
                        Page testPage = null;
                        // A XAML build failure escapes to the outer catch and is reported as a
                        // XAML error marked [pre] with the precondition's file name.
                        if (precondition.xaml != null)
                            testPage = _pageBuilder.BuildXamlPage(TransformXaml(precondition.xaml), new PayloadErrorTracker(payload));

                        var typeRef = precondition.typeCheck;

                        if (typeRef != null)
                        {
                            Assembly analyzedAssembly = null;
                            TypeInfo analyzedTypeInfo = null;
                            try
                            {
                                // If the type lookup throws, the catch below reports it as a type
                                // that can't be loaded.
                                analyzedAssembly = this.ResolvePreconditionAssembly(typeRef.assembly, precondition, payload);
                                if (analyzedAssembly != null)
                                    analyzedTypeInfo = analyzedAssembly.GetType(precondition.typeCheck.typeName).GetTypeInfo();
                                else
                                {
                                    satisfied = false;
                                    featureDiscovery.AddAssembly(typeRef.assembly);
                                }
                            }
                            catch (Exception exception)
                            {
                                Logger.LogError(exception, "Preconditions / Loading assemblies");
                                var summary = string.Format("Failed verifing type precondition. Can't load type {0}.", typeRef.typeName);
                                var detail = string.Format("Failed to load type {4}. The reported error: {0} {1}:{2}{0}{3}", Environment.NewLine, exception.GetType().FullName, exception.Message, exception.StackTrace, typeRef.typeName);
                                payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));
                                satisfied = false;
                            }

                            if (satisfied)
                            {
                                object testObject = null;
                                TypeInfo testObjectTypeInfo = null;
                                {
                                    try
                                    {
                                        // A missing test page, a missing "TestObject" entry or a
                                        // null entry throws here and is reported as an unreachable
                                        // test object.
                                        testObject = testPage.Resources["TestObject"];
                                        testObjectTypeInfo = testObject.GetType().GetTypeInfo();
                                    }
                                    catch (Exception exception)
                                    {
                                        Logger.LogError(exception, "Preconditions / Getting TestObject type");

                                        var summary = string.Format("Failed verifying type precondition. Can't get test object ({0}).", precondition.typeCheck);
                                        var detail = string.Format("Reported error: {0} {1}:{2}{0}{3}", Environment.NewLine, exception.GetType().FullName, exception.Message, exception.StackTrace);
                                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                                        satisfied = false;
                                    }
                                }

                                if (satisfied)
                                {
                                    // The test object must be an instance of the checked type or a
                                    // subtype or implementer: a checked base class with a
                                    // derived-class test object passes.
                                    if (!analyzedTypeInfo.IsAssignableFrom(testObjectTypeInfo))
                                    {
                                        var summary = string.Format("Types do not match. Expecting a instance assignable from {0}, but found {1}.", precondition.typeCheck, testObject.GetType().FullName);
                                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, null, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                                        satisfied = false;
                                    }
                                    else
                                    {
                                        // Each derived check applies only when the test object is
                                        // an instance of that derived type, and then requires the
                                        // named property to be non-null.
                                        if (precondition.derivedTypeChecks != null && precondition.derivedTypeChecks.Length > 0)
                                        {
                                            try
                                            {
                                                for (int derivedIdx = 0; derivedIdx < precondition.derivedTypeChecks.Length; derivedIdx++)
                                                {
                                                    var derived = precondition.derivedTypeChecks[derivedIdx];

                                                    TypeInfo derivedTypeInfo = null;
                                                    try
                                                    {
                                                        // An unresolved assembly marks the precondition
                                                        // unsatisfied but, unlike a throw, does not break,
                                                        // so the remaining derived checks still run.
                                                        analyzedAssembly = this.ResolvePreconditionAssembly(derived.derivedType.assembly, precondition, payload);

                                                        if (analyzedAssembly != null)
                                                            derivedTypeInfo = analyzedAssembly.GetType(derived.derivedType.typeName).GetTypeInfo();
                                                        else
                                                        {
                                                            satisfied = false;
                                                            featureDiscovery.AddAssembly(derived.derivedType.assembly);
                                                        }
                                                    }
                                                    catch (Exception excGetType)
                                                    {
                                                        Logger.LogError(excGetType, "Preconditions / Resolving derived type");
                                                        var summary = string.Format("Failed to evaluate derived type specific precondition. Can't load type {0}.", derived.derivedType.typeName);
                                                        var detail = string.Format("Failed to load type {4}. The reported error: {0} {1}:{2}{0}{3}", Environment.NewLine, excGetType.GetType().FullName, excGetType.Message, excGetType.StackTrace, derived.derivedType.typeName);
                                                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                                                        satisfied = false;
                                                        break;
                                                    }

                                                    if (derivedTypeInfo != null && derivedTypeInfo.IsAssignableFrom(testObjectTypeInfo))
                                                    {
                                                        try
                                                        {
                                                            // A property name that does not exist makes
                                                            // GetRuntimeProperty return null, and the resulting
                                                            // exception is reported as a property that can't be
                                                            // resolved.
                                                            if (testObject.GetType().GetRuntimeProperty(derived.notEmptyPropertyName).GetValue(testObject) == null) // GetRuntimeProperty since only need to test primitives
                                                            {
                                                                var summary = string.Format("{0}.{1} property can't be empty.", derived.derivedType.typeName, derived.notEmptyPropertyName);
                                                                payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, null, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                                                                satisfied = false;
                                                            }
                                                        }
                                                        catch (Exception excGetProperty)
                                                        {
                                                            Logger.LogError(excGetProperty, "Preconditions / Checking non empty property");
                                                            var summary = string.Format("Failed evaluate derived type specific precondition. Error resolving property {0}.", derived.notEmptyPropertyName);
                                                            var detail = string.Format("Failed resolving property {4}. The reported error: {0} {1}:{2}{0}{3}", Environment.NewLine, excGetProperty.GetType().FullName, excGetProperty.Message, excGetProperty.StackTrace, derived.notEmptyPropertyName);
                                                            payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                                                            satisfied = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception exceptionDerived)
                                            {
                                                Logger.LogError(exceptionDerived, "Preconditions / Derived checks");
                                                var summary = string.Format("Failed to evaluate derived type specific precondition.");
                                                var detail = string.Format("Failed to evaluate derived type specific precondition. The reported error: {0} {1}:{2}{0}{3}", Environment.NewLine, exceptionDerived.GetType().FullName, exceptionDerived.Message, exceptionDerived.StackTrace);
                                                payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                                                satisfied = false;

                                                GorillaCriticalException.ElevateIfCritical(exceptionDerived);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Reached mainly by XAML build failures; the message gets the [pre] marker
                        // and the precondition's file name, and the exception goes to the feature
                        // discovery helper.
                        Logger.LogError(exception, "Preconditions");
                        string summary, detail;
                        BuildXamlLoadingExceptionHumanReadableMessage(exception, precondition.fileName, true, out summary, out detail);
                        payload.errors = AddRuntimeError(payload.errors, CreateIssue(summary, detail, AreaXaml, ScopePlayer, payload.targetId, precondition.absolutePath));

                        satisfied = false;

                        UnhandledExceptionReporter.ReportException(summary, exception).Forget();

                        featureDiscovery.CheckException(exception);

                        GorillaCriticalException.ElevateIfCritical(exception);
                    }
                }

                Logger.LogVerbose("[Coordinator] Precondition evaluation completed.");
            }

            return satisfied;
        }

        /// <summary>
        /// Turns a XAML loading exception into a one-line summary and a detailed message.
        /// TargetInvocationException wrappers are unwrapped: when the inner exception is another
        /// such wrapper the method recurses, otherwise the inner exception is reported. For a
        /// wrapper around a wrapper around a parse error with message "x", precondition flag set
        /// and file "P.xaml", the summary is "XAML: x [pre] (P.xaml)".
        /// </summary>
        private static void BuildXamlLoadingExceptionHumanReadableMessage(Exception exception, string fileName, bool fromPre, out string summary, out string detail)
        {
            var theOne = exception;
            if (exception is TargetInvocationException)
            {
                if (exception.InnerException != null && exception.InnerException is TargetInvocationException)
                {
                    BuildXamlLoadingExceptionHumanReadableMessage(exception.InnerException, fileName, fromPre, out summary, out detail);
                    return;
                }

                // A wrapper without an inner exception leaves null here and gets the generic
                // wording below.
                theOne = exception.InnerException;
            }

            if (theOne == null)
            {
                summary = "Unkown error occurred while loading XAML";
                detail = "Error loading XAML. The reported error is a generic wrapper exception TargetInvocationException.";
            }
            else
            {
                summary = string.Format(fromPre ? "XAML: {0} [pre]" : "XAML: {0}", theOne.Message);
                detail = string.Format("Error loading XAML{4}. The reported error: {0} {1}:{2}{0}{3}", Environment.NewLine, theOne.GetType().FullName, theOne.Message, theOne.StackTrace, fromPre ? " [pre]" : string.Empty);
            }

            // The file name is appended once, by whichever call produces the final summary, since
            // a recursive call returns right after.
            if (fileName != null)
                summary = string.Format("{0} ({1})", summary, fileName);
        }

        /// <summary>
        /// Prunes the shared issue lists before new issues arrive. Issues tied to a file the
        /// payload reprocessed are always removed. Stale issues are removed too, unless the
        /// previous cleanup came from a target change. The flag is then stored for the next call,
        /// so the update that follows a target change keeps older Req and Player issues once.
        /// </summary>
        private void CleanupErrors(PayloadBase payload, bool targetChanged = false)
        {
            Logger.LogVerbose("[Coordinator] Performing previous errors.");

            _errors.RemoveAll((issue) => { return CheckIfFileReprocessedPredicate(issue, payload); });
            _warnings.RemoveAll((issue) => { return CheckIfFileReprocessedPredicate(issue, payload); });

            if (!_targetJustChanged)
            {
                _errors.RemoveAll((issue) => { return RemoveIssuePredicate(issue, payload); });
                _warnings.RemoveAll((issue) => { return RemoveIssuePredicate(issue, payload); });
            }

            _targetJustChanged = targetChanged;
        }

        /// <summary>
        /// Matches the issue's file against the payload's processed files with ordinal,
        /// case-sensitive equality. Issues without a position are never removed here.
        /// </summary>
        private static bool CheckIfFileReprocessedPredicate(Issue issue, PayloadBase payload)
        {
            if (issue.position != null)
            {
                var position = issue.position.file;
                foreach (var fileName in payload.processedFiles)
                    if (string.Equals(position, fileName))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Every issue from a different server start is removed. Otherwise only Req and Player
        /// issues are removed, and only when older by target id or sample data id. A Player issue
        /// with targetId 3 is removed by a payload with targetId 5; a Sol issue with the same ids
        /// is kept.
        /// </summary>
        private static bool RemoveIssuePredicate(Issue issue, PayloadBase payload)
        {
            if (issue.serverStartTime != payload.serverStartTime)
                return true;

            return (issue.targetId < payload.targetId && (issue.scope == ScopeRequest || issue.scope == ScopePlayer) ||
                (issue.sampleDataId < payload.sampleDataId && (issue.scope == ScopeRequest || issue.scope == ScopePlayer)));
        }

        /// <summary>
        /// Stamps the payload's issues with server start, target id and sample data id so
        /// RemoveIssuePredicate can age them later. It adds any not already in the lists, using
        /// Issue's equality, and decides whether to switch to the status page. Errors switch unless
        /// the behavior is Never; warnings switch only under OnErrorOrWarning.
        /// </summary>
        private void ProcessMessageErrors(PayloadBase payload, out bool switchToErrorPage, out bool errorOccurred, out bool warningOccurred)
        {
            switchToErrorPage = false;
            errorOccurred = false;
            warningOccurred = false;

            if (payload.errors != null)
            {
                if (payload.errors.Length > 0 && this.Config.SwitchToStatusPageBehavior != SwitchStatusPageBehavior.Never)
                {
                    switchToErrorPage = true;
                    errorOccurred = true;
                }

                foreach (var error in payload.errors)
                {
                    // Stamping happens on the payload's own Issue objects, so a runtime issue made
                    // by CreateIssue gets its server start and sample data id here.
                    error.serverStartTime = payload.serverStartTime;
                    error.targetId = payload.targetId;
                    error.sampleDataId = payload.sampleDataId;

                    if (!_errors.Contains(error))
                        _errors.Add(error);
                }
            }

            if (payload.warnings != null)
            {
                if (payload.warnings.Length > 0 && this.Config.SwitchToStatusPageBehavior == SwitchStatusPageBehavior.OnErrorOrWarning)
                {
                    switchToErrorPage = true;
                    warningOccurred = true;
                }

                foreach (var warning in payload.warnings)
                {
                    warning.serverStartTime = payload.serverStartTime;
                    warning.targetId = payload.targetId;
                    warning.sampleDataId = payload.sampleDataId;

                    if (!_warnings.Contains(warning))
                        _warnings.Add(warning);
                }
            }

            // Notifies only when a switch was triggered. With behavior Never, issues are still
            // stored but ProcessingIssuesOccurred is not raised.
            if (errorOccurred || warningOccurred)
                NotifyProcessingIssuesOccurred(payload.errors, payload.warnings, true);
        }

        /// <summary>
        /// The event carries the payload's arrays, not the merged lists, and is flagged as a full
        /// refresh.
        /// </summary>
        private void NotifyProcessingIssuesOccurred(Issue[] newErrors, Issue[] newWarnings, bool fullRefresh)
        {
            if (ProcessingIssuesOccurred != null)
            {
                var arguments = new ProcessingIssuesOccurredEventArgs(newErrors, newWarnings, fullRefresh);
                ProcessingIssuesOccurred(this, arguments);
            }
        }

        /// <summary>
        /// The position is set only when a path is given. Server start and sample data id stay at
        /// their defaults until ProcessMessageErrors stamps them.
        /// </summary>
        internal static Issue CreateIssue(string summary, string message, string area, string scope, int targetId, string absolutePath = null)
        {
            var position = absolutePath == null ? null : new Position() { file = absolutePath };

            return new Issue()
            {
                summary = summary,
                message = message,
                area = area,
                scope = scope,
                targetId = targetId,
                position = position
            };
        }

        /// <summary>
        /// Returns a new array with the issue first: [a, b] plus c gives [c, a, b]. A null array
        /// gives [c].
        /// </summary>
        internal static Issue[] AddRuntimeError(Issue[] issues, Issue issue)
        {
            if (issues == null)
                return new[] { issue };

            var bigger = new Issue[issues.Length + 1];
            bigger[0] = issue;
            Array.Copy(issues, 0, bigger, 1, issues.Length);
            return bigger;
        }

        /// <summary>
        /// Presents the error page on the main thread and records ErrorPage by writing the field,
        /// so PlayerStatusChanged is not raised.
        /// </summary>
        private void ProcessRuntimeException(Exception ex)
        {
            DeviceExtensions.InvokeOnMainThread(() =>
            {
                _app.PresentErrorPage(ex);
            });

            _playerStatus = PlayerVisualStatus.ErrorPage;
        }

        /// <summary>
        /// Same as the other overload, with a message for the page. The exception is also reported;
        /// callers mostly discard the returned task with Forget.
        /// </summary>
        private async Task ProcessRuntimeException(string message, Exception ex)
        {
            DeviceExtensions.InvokeOnMainThread(() =>
            {
                _app.PresentErrorPage(message, ex);
            });

            _playerStatus = PlayerVisualStatus.ErrorPage;

            await UnhandledExceptionReporter.ReportException(message, ex);
        }

        IAppConnector _app;
        Config _config;
        IJsonLoader _jsonLoader;
        IJsonInspector _jsonInspector;
        UXDivers.Xaml.TransformationPlan _transformPlan;
        UXDivers.Xaml.ITransformationManager _transform;
        /// <summary>
        /// Null while disconnected; BackendStatusChanged clears it on Disconnected and Connect sets
        /// it.
        /// </summary>
        IBackend _backend;
        /// <summary>
        /// Cache filled on the first GetKnownAssemblies call and never refreshed.
        /// </summary>
        Assembly[] _knownAssemblies;

        Uri _currentServerAddress;
        Uri _baseUri;

        readonly DispatchQueue _dispatchQueue;
        readonly PageBuilder _pageBuilder;
        PlayerVisualStatus _playerStatus;
        string _currentAppXaml;
        string _currentPageXaml;
        /// <summary>
        /// The last page built successfully from page XAML; failed builds and failed preconditions
        /// leave it unchanged.
        /// </summary>
        Page _currentPage;
        /// <summary>
        /// Dictionary built from App.xaml, reapplied by ShowCurrentPage before every display.
        /// </summary>
        ResourceDictionary _currentAppXamlResourceDictionary;
        /// <summary>
        /// Value of the sample data's "bindingContext" property; the default data used when no
        /// culture entry matches.
        /// </summary>
        object _currentSampleData;
        /// <summary>
        /// Value of the sample data's "cultures" property, keyed by culture name or language.
        /// </summary>
        object _currentSampleDataCultures;
        Options _currentOptions;
        ResxLanguage[] _currentLanguages;

        readonly List<Issue> _errors;
        readonly List<Issue> _warnings;

        FeatureDiscoveryHelper _recommendationHelper;

        /// <summary>
        /// True when the last CleanupErrors call came from a target change; it makes the next call
        /// skip the stale-issue pass.
        /// </summary>
        bool _targetJustChanged;
        string _targetName;
        string _targetPath;
        string _targetProject;
    }
}
