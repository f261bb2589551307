/*
 * Serves settings commands over a named pipe: each raw request string from IpcServer is parsed
 * into a SettingsRequest, routed by its Command to one IStoreOperations call, and the resulting
 * SettingsResponse is serialised back to JSON as the reply. One process-wide instance is reached
 * through Instance, and Start and Stop bracket the pipe's lifetime. Bad JSON, unknown commands and
 * exceptions from the store layer all become responses with Success false and an ErrorMessage.
 * Handlers return Data as a JSON string or a plain string, so callers deserialise it a second
 * time.
 */
using System;
using System.Threading.Tasks;
using Dazzle.BaseClassLibrary.Ipc;
using Dazzle.AppMonitor.Control;
using Dazzle.Logger;
using Newtonsoft.Json;
using Shared.Settings;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// Named-pipe server that receives settings requests to manage workspaces.
    /// This class is purely a thin transport: receive request → delegate → return response.
    /// </summary>
    public class SettingsIpcServer
    {
        /// <summary>Lazy singleton.</summary>
        public static SettingsIpcServer Instance => _instance.Value;

        /// <summary>
        /// ExecutionAndPublication makes the factory run at most once, even when several threads
        /// read Instance for the first time together.
        /// </summary>
        private static readonly Lazy<SettingsIpcServer> _instance =
            new Lazy<SettingsIpcServer>(() => new SettingsIpcServer(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// This is null while stopped, and Start uses it as the guard against building a second
        /// server.
        /// </summary>
        private IpcServer? _ipcServer;
        /// <summary>
        /// The private constructor keeps this default, so the singleton works against
        /// StoreOperations built over ConfigUtilsStub. Only the internal constructor replaces it.
        /// </summary>
        private IStoreOperations _storeOperations = new StoreOperations(new ConfigUtilsStub());

        private SettingsIpcServer() { }

        /// <summary>Internal constructor that injects an IStoreOperations.</summary>
        internal SettingsIpcServer(IStoreOperations storeOperations) => _storeOperations = storeOperations;

        /// <summary>Start the settings IPC server.</summary>
        public void Start()
        {
            // Repeated calls while running do nothing. After Stop the field is null again, so a
            // fresh server is created.
            if (_ipcServer != null) return;

            // ProcessRequest turns request and command failures into error responses, so this
            // handler only serialises whatever it returns, and the pipe carries JSON in both
            // directions.
            _ipcServer = new IpcServer("SspToSettingsNamedPipe-3F7A2B1C-8D4E-4F90-A5B6-C7D8E9F01234", rawRequest =>
                JsonConvert.SerializeObject(ProcessRequest(rawRequest)));
            _ipcServer.Start();
        }

        /// <summary>Stop the settings IPC server.</summary>
        public void Stop()
        {
            _ipcServer?.Stop();
            // Clearing the field lets a later Start build a new server instead of returning early.
            _ipcServer = null;
        }

        // -----------------------------------------------------------------
        // Internal dispatch
        // -----------------------------------------------------------------

        /// <summary>Deserialise an incoming JSON string, dispatch, and return the response.</summary>
        internal SettingsResponse ProcessRequest(string rawRequest)
        {
            SettingsRequest request;
            try
            {
                // The literal JSON null deserialises to null without throwing, which is why the
                // null check follows. Malformed JSON throws and is reported with the parser's
                // message.
                request = JsonConvert.DeserializeObject<SettingsRequest>(rawRequest);
                if (request == null)
                    return Error("Failed to deserialise settings IPC request.");
            }
            catch (Exception ex)
            {
                return Error("Invalid settings IPC request JSON: " + ex.Message);
            }

            try
            {
                // Payload means something different for each command: a bare store ID for
                // RemoveStore and GetSubscribedResources, a JSON object for UpdateStore and
                // EnableStore, and nothing for the rest.
                switch (request.Command)
                {
                    case SettingsCommand.GetStores:
                        return GetStores();
                    case SettingsCommand.AddStore:
                        return AddStore();
                    case SettingsCommand.UpdateStore:
                        return UpdateStore(request.Payload);
                    case SettingsCommand.RemoveStore:
                        return RemoveStore(request.Payload);
                    case SettingsCommand.GetSubscribedResources:
                        return GetSubscribedResources(request.Payload);
                    case SettingsCommand.EnableStore:
                        return EnableStore(request.Payload);
                    case SettingsCommand.CanAddStore:
                        return GetCanAddStore();
                    default:
                        return Error($"Unknown settings IPC command: {request.Command}.");
                }
            }
            catch (Exception ex)
            {
                // An exception from any handler is logged with its stack and returned to the
                // caller with only its message.
                Tracer.Misc.Error(ex, "SspSettingsIpcServer: error executing settings command.");
                return Error(ex.Message);
            }
        }

        // -----------------------------------------------------------------
        // Command handlers
        // -----------------------------------------------------------------

        private SettingsResponse GetStores()
        {
            var stores = _storeOperations.GetStores();
            return new SettingsResponse
            {
                Success = true,
                Data = JsonConvert.SerializeObject(stores)
            };
        }

        /// <summary>
        /// Runs the store-creation flow on a background task. The IPC response returns immediately
        /// with success so the NamedPipe round-trip never blocks on user interaction.
        /// </summary>
        private SettingsResponse AddStore()
        {
            // The task is not awaited, so Success true means only that the flow was started. An
            // exception inside it is logged here and never reaches the caller.
            Task.Run(() =>
            {
                try
                {
                    _storeOperations.AddStore();
                }
                catch (Exception ex)
                {
                    Tracer.Misc.Error(ex, "SettingsIpcServer: AddStore background task failed.");
                }
            });
            return new SettingsResponse { Success = true, Data = null };
        }

        private SettingsResponse RemoveStore(string? storeId)
        {
            _storeOperations.RemoveStore(storeId!);
            return new SettingsResponse { Success = true, Data = null };
        }

        private SettingsResponse UpdateStore(string? payload)
        {
            if (string.IsNullOrWhiteSpace(payload))
                return Error("UpdateStore requires a JSON StoreInfo payload.");

            // Malformed JSON here throws and is caught in ProcessRequest, giving an error response
            // with the parser's message instead of the explicit check below.
            var info = JsonConvert.DeserializeObject<StoreInfo>(payload);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
                return Error("UpdateStore: invalid or missing store ID in payload.");

            var result = _storeOperations.UpdateStore(info);
            // Any outcome other than Success is reported as a failure, with the result name in the
            // message.
            if (result != StoreUpdateResult.Success)
                return Error($"UpdateStore failed: {result}");

            // On success, Data is the enum name as plain text, for example Success, not a
            // JSON-encoded string.
            return new SettingsResponse { Success = true, Data = result.ToString() };
        }

        private SettingsResponse GetSubscribedResources(string? storeId)
        {
            // Null, empty and whitespace-only IDs are rejected before they reach the store layer.
            if (string.IsNullOrWhiteSpace(storeId))
                return Error("GetSubscribedResources requires a store ID.");

            var resources = _storeOperations.GetSubscribedResources(storeId);
            return new SettingsResponse
            {
                Success = true,
                Data = JsonConvert.SerializeObject(resources)
            };
        }

        private SettingsResponse EnableStore(string? payload)
        {
            if (string.IsNullOrWhiteSpace(payload))
                return Error("EnableStore requires a JSON EnableStorePayload.");

            // As in UpdateStore, malformed JSON throws to ProcessRequest's handler. Only a missing
            // or blank StoreId is checked explicitly here.
            var p = JsonConvert.DeserializeObject<EnableStorePayload>(payload);
            if (p == null || string.IsNullOrWhiteSpace(p.StoreId))
                return Error("EnableStore: invalid or missing store ID in payload.");

            _storeOperations.SetStoreEnabled(p.StoreId, p.Enabled);
            return new SettingsResponse { Success = true, Data = null };
        }

        private SettingsResponse GetCanAddStore()
        {
            // The bool is serialised, so Data reads "true" or "false".
            bool can = _storeOperations.CanAddStore();
            return new SettingsResponse
            {
                Success = true,
                Data = JsonConvert.SerializeObject(can)
            };
        }

        /// <summary>
        /// Error responses leave Data unset and put the text in ErrorMessage. The success responses
        /// in this class never set ErrorMessage.
        /// </summary>
        private static SettingsResponse Error(string message) =>
            new SettingsResponse { Success = false, ErrorMessage = message };
    }
}
