/*
 * Builds analytics events and posts each one as JSON to a configured HTTP endpoint, doing the POST
 * on a new thread for each send. Amplitude keeps one shared dictionary of fields: the user id,
 * user properties, groups, device data and session id. Login, StartSession and the Add methods
 * fill that dictionary, and every send copies it. SolrivikAmplitude seeds the dictionary with
 * Windows device and plan fields, then forwards its calls to Amplitude. A send builds and
 * serializes the event on the caller's thread, then hands only the finished request body to the
 * worker thread, which reports failures through a static flag shared by all instances.
 */
using QuadaRio.Controllers;
using FenteVik.Helper;
using FenteVik.Pip.Events;
using FenteVik.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace FenteVik.Pip
{
    public class Amplitude
    {
        /// <summary>
        /// Shared by every instance and every worker thread. A failure that gets logged sets it, so
        /// repeats stay quiet, and a later response that is not logged clears it again.
        /// </summary>
        private static Boolean suppressLogging;

        private const string API_KEY = "api_key";
        private const string EVENTS = "events";
        private const string EV_USER_ID = "user_id";
        public const string EV_INSERT_ID = "insert_id";
        public const string EV_DEVICE_ID = "device_id";
        public const string EV_EVENT_TYPE = "event_type";
        public const string EV_TIME = "time";
        public const string EV_USER_PROPERTIES = "user_properties";
        public const string EV_GROUPS = "groups";
        public const string EV_EVENT_PROPERTIES = "event_properties";
        public const string EV_PLAN = "plan";
        public const string EV_PLAN_BRANCH = "branch";
        public const string EV_PLAN_SOURCE = "source";
        public const string EV_PLAN_VERSION = "version";
        public const string EV_PLAN_VERSION_ID = "versionId";
        private const string EV_SESSION_ID = "session_id";
        public const string EV_DEVICE_FAMILY = "device_family";
        public const string EV_DEVICE_TYPE = "device_type";
        public const string EV_LANGUAGE = "language";
        public const string EV_OS_NAME = "os_name";
        public const string EV_OS_VERSION = "os_version";
        public const string EV_PLATFORM = "platform";
        public const string EV_VERSION = "add_on_version";

        /// <summary>
        /// Once the queue holds more than 20 threads, each send removes the oldest one first. For
        /// example, with 21 queued, the next send sees 21 &gt; 20, removes one and adds its own, so
        /// the queue stays at 21.
        /// </summary>
        private const int THREAD_COUNT = 20;
        private readonly Queue sendingThreads = Queue.Synchronized(new Queue());

        private string apiKey;
        private string apiAddress;
        private HttpClient httpClient;
        /// <summary>
        /// Fields merged into every outgoing event. SendEvent also writes insert_id, time,
        /// event_type and session_id here, so those values stay from the last send until the next
        /// one overwrites them.
        /// </summary>
        private Dictionary<string, object> eventData = new Dictionary<string, object>();
        /// <summary>
        /// -1 means no session has started. SendEvent writes session_id only when this value is
        /// positive.
        /// </summary>
        private long sessionStartTime = -1;

        /// <summary>
        /// Leaves httpClient null, so every send just returns a started thread that does nothing.
        /// </summary>
        public Amplitude(){}

        public Amplitude(HttpClient httpClient, string apiKey, string apiAddress)
        {
            this.apiKey = apiKey;
            this.apiAddress = apiAddress;
            this.httpClient = httpClient;
        }

        /// <summary>
        /// A later Login replaces the id but keeps earlier user properties, except the keys that
        /// the new dictionary supplies again.
        /// </summary>
        public virtual void Login(string hashedUserId, Dictionary<string, object> userProperties = null)
        {
            eventData[EV_USER_ID] = hashedUserId;
            AddOrApplyUserProperties(userProperties);
        }

        /// <summary>
        /// Null input changes nothing. The first non-null dictionary is stored by reference, so
        /// later merges write into the caller's dictionary. Later dictionaries overwrite matching
        /// keys one at a time.
        /// </summary>
        private void AddOrApplyUserProperties(IDictionary<string, object> userProperties)
        {
            if (userProperties != null)
            {
                if (!eventData.ContainsKey(EV_USER_PROPERTIES))
                {
                    eventData[EV_USER_PROPERTIES] = userProperties;
                }
                else
                {
                    var props = eventData[EV_USER_PROPERTIES] as Dictionary<string, object>;
                    userProperties.ToList().ForEach(x => props[x.Key] = x.Value);
                }
            }
        }

        /// <summary>
        /// default(DateTimeOffset) means the current time. Either way the value is stored as Unix
        /// milliseconds and becomes session_id on later sends.
        /// </summary>
        public virtual void StartSession(DateTimeOffset startTime = default(DateTimeOffset))
        {
            sessionStartTime = startTime == default(DateTimeOffset) ? DateTimeOffset.Now.ToUnixTimeMilliseconds() : startTime.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Creates user_properties on first use. Add throws ArgumentException on a key that already
        /// exists, whereas the merge in AddOrApplyUserProperties overwrites. If the stored value is
        /// not a Dictionary, the cast yields null and the value is dropped.
        /// </summary>
        public void AddUserProperty(string key, string value)
        {
            if (!eventData.ContainsKey(EV_USER_PROPERTIES))
            {
                eventData[EV_USER_PROPERTIES] = new Dictionary<string, object>();
            }
            var ep = eventData[EV_USER_PROPERTIES] as Dictionary<string, object>;
            if (ep != null)
            {
                ep.Add(key, value);
            }
        }

        /// <summary>
        /// Works like AddUserProperty for groups: the dictionary is created on first use and a
        /// duplicate key throws.
        /// </summary>
        public void AddGroup(string key, object value)
        {
            if (!eventData.ContainsKey(EV_GROUPS))
            {
                eventData[EV_GROUPS] = new Dictionary<string, object>();
            }
            var groups = eventData[EV_GROUPS] as Dictionary<string, object>;
            if (groups != null)
            {
                groups.Add(key, value);
            }
        }

        /// <summary>
        /// Uses Add, so a key that is already present throws part way through and leaves the
        /// earlier entries in place.
        /// </summary>
        public void AddEventData(IDictionary<string, object> data)
        {
            data.ToList().ForEach(x => eventData.Add(x.Key, x.Value));
        }

        /// <summary>
        /// Replaces whatever is stored under the key with the given dictionary itself.
        /// </summary>
        public void AddEventData(string key, IDictionary<string, object> data)
        {
            eventData[key] = data;
        }

        /// <summary>
        /// Passing eventTime -1 makes SendEvent stamp the current time. The sending thread is
        /// discarded.
        /// </summary>
        public void Track(string eventName)
        {
            SendEvent(eventName, -1, sessionStartTime, null);
        }

        /// <summary>
        /// The event properties go only into this send's copy. The event's user properties are
        /// merged into the shared data, so they stay on all later events. EventTime, fixed when the
        /// event object was created, becomes the time field. Callers can wait for the POST on the
        /// returned thread.
        /// </summary>
        public virtual Thread Track(AmpliEvent ae)
        {
            Dictionary<string, object> temporaryData = new Dictionary<string, object>();
            temporaryData.Add(EV_EVENT_PROPERTIES, ae.GetEventProperties());
            AddOrApplyUserProperties(ae.GetUserProperties());
            return SendEvent(ae.Name, ae.EventTime, sessionStartTime, temporaryData);
        }

        /// <summary>
        /// Always returns a started thread. It is a no-op thread when there is no HttpClient or
        /// when building the request throws, and otherwise the thread doing the POST.
        /// </summary>
        private Thread SendEvent(string eventName, long eventTime = -1, long sessionStartTime = -1, Dictionary<string, object> temporaryData = null)
        {
            Thread t = new Thread(new ParameterizedThreadStart(x => { }));
            if (httpClient == null)
            {
                t.Start();
                return t;
            }
            try
            {
                // A fresh GUID for each send, so repeated sends of the same event get distinct
                // insert_id values.
                eventData[EV_INSERT_ID] = Guid.NewGuid();
                eventData[EV_TIME] = eventTime == -1 ? DateTimeOffset.Now.ToUnixTimeMilliseconds() : eventTime;
                eventData[EV_EVENT_TYPE] = eventName;
                if (sessionStartTime > 0)
                {
                    eventData[EV_SESSION_ID] = sessionStartTime;
                }

                // Copies only the top-level entries, so temporary fields never enter the shared
                // data. Nested dictionaries are still the shared objects, but serialization
                // happens before this method returns, so later changes to them do not reach this
                // request.
                Dictionary<string, object> processedEventData = new Dictionary<string, object>(eventData);
                if (temporaryData != null)
                {
                    // Add throws if a temporary key such as event_properties is already in the
                    // shared data. The catch below then logs the error and the no-op thread is
                    // returned.
                    temporaryData.ToList().ForEach(x => processedEventData.Add(x.Key, x.Value));
                }       
                // The request body is {"api_key": ..., "events": [event]}, with one event per
                // request.
                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    {API_KEY, apiKey},
                    {EVENTS, new List<Dictionary<string, object>>{ processedEventData }}
                };
                StringContent content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                if (sendingThreads.Count > THREAD_COUNT)
                {
                    // An oldest thread that is still running is aborted before the new thread is
                    // queued.
                    Thread finishedOrTimedoutThread = sendingThreads.Dequeue() as Thread;
                    if (finishedOrTimedoutThread.IsAlive)
                    {
                        finishedOrTimedoutThread.Abort();
                    }
                }

                t = new Thread(() =>
                {
                    try
                    {
                        // Blocks only this worker thread until the POST completes. The using block
                        // disposes the response.
                        using (HttpResponseMessage responseMessage = httpClient.PostAsync(apiAddress, content).Result)
                        {
                            // A failed response is logged only while the flag is clear, and
                            // logging it sets the flag. Every other outcome, including a failed
                            // response seen while the flag is set, takes the else branch and
                            // clears the flag.
                            if (!responseMessage.IsSuccessStatusCode && !suppressLogging)
                            {
                                Log.Error(responseMessage.ToString());
                                Log.Error(responseMessage.Content.ReadAsStringAsync().Result);
                                suppressLogging = true;
                            }
                            else
                            {
                                suppressLogging = false;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception on the worker thread is logged only while the flag is
                        // clear. The flag is set either way.
                        if (!suppressLogging)
                        {
                            Log.Error("Error sending tracking message: " + exception.Message, exception);
                        }
                        suppressLogging = true;
                    }
                });
                sendingThreads.Enqueue(t);
            }
            catch(Exception exception)
            {
                if (!suppressLogging)
                {
                    Log.Error("Error sending tracking message: " + exception.Message, exception);
                }
                suppressLogging = true;
            }
            // Started outside the try, so the caller always gets a started thread back.
            t.Start();
            return t;
        }
    }

    /// <summary>
    /// Adds Outlook add-in context to an Amplitude instance and forwards the other calls unchanged.
    /// </summary>
    public class SolrivikAmplitude
    {
        private Amplitude amplitude;

        private readonly string CUSTOMER_ID = "customer_id";

        public SolrivikAmplitude() { }

        /// <summary>
        /// Seeds the shared data with fixed Windows device fields, the stored device id, the
        /// download-button language setting, the OS version string, and a plan whose branch is env.
        /// These go in through Amplitude.AddEventData, which throws on existing keys, so wrapping
        /// the same Amplitude a second time throws.
        /// </summary>
        public SolrivikAmplitude(Amplitude amplitude, string env)
        {
            DefaultSettingsProvider settingsProvider = new DefaultSettingsProvider();
            this.amplitude = amplitude;

            var os = Environment.OSVersion;
            amplitude.AddEventData(new Dictionary<string, object>
            {
                {Amplitude.EV_DEVICE_FAMILY, "Windows"},
                {Amplitude.EV_DEVICE_ID, settingsProvider.GetAmplitudeDeviceId()},
                {Amplitude.EV_DEVICE_TYPE, "Windows"},
                {Amplitude.EV_LANGUAGE, ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage},
                {Amplitude.EV_OS_NAME, "Windows"},
                {Amplitude.EV_OS_VERSION, os.VersionString},
                {Amplitude.EV_PLATFORM, "outlookaddin"},
                {Amplitude.EV_PLAN, new Dictionary<string, object>
                    {
                        {Amplitude.EV_PLAN_BRANCH, env},
                        {Amplitude.EV_PLAN_SOURCE, "outlookaddin"}
                    }
                }
            });
        }

        /// <summary>
        /// Changes the caller's dictionary in place. Add throws if it already holds add_on_version
        /// or outlook_version.
        /// </summary>
        public virtual void Login(string hashedUserId, Dictionary<string, object> userProperties = null)
        {
            if (userProperties == null)
            {
                userProperties = new Dictionary<string, object>();
            }
            userProperties.Add(Amplitude.EV_VERSION, ApplicationUtils.GetAssemblyFileVersion());
            userProperties.Add("outlook_version", Globals.ThisAddIn.GetApplication().Version);

            amplitude.Login(hashedUserId, userProperties);
        }

        /// <summary>
        /// Groups that carry a string customer_id are split: the other entries become the groups
        /// dictionary, and customer_id is then added as a one-element list. For example,
        /// {customer_id: "c1", team: "t"} is stored as {team: "t", customer_id: ["c1"]}. The order
        /// matters, because AddEventData replaces the groups dictionary and would drop an earlier
        /// AddGroup. Any other key, or a customer_id that is not a string, is stored unchanged.
        /// </summary>
        public void AddEventData(string key, IDictionary<string, object> data)
        {
            if (key.Equals(Amplitude.EV_GROUPS) && data.ContainsKey(CUSTOMER_ID))
            {
                var customerId = data[CUSTOMER_ID] as string;
                if (customerId != null)
                {
                    amplitude.AddEventData(key, data.Where(x => x.Key != CUSTOMER_ID).ToDictionary(x => x.Key, x => x.Value));
                    amplitude.AddGroup(CUSTOMER_ID, new List<string>() {customerId});
                    return;
                }               
            }
            amplitude.AddEventData(key, data);
        }

        public virtual void StartSession(DateTimeOffset startTime = default(DateTimeOffset))
        {
            amplitude.StartSession(startTime);
        }

        public void Track(string eventName)
        {
            amplitude.Track(eventName);
        }

        public virtual Thread Track(AmpliEvent ae)
        {
            return amplitude.Track(ae);
        }
    }
}
