/*
 * Base class for the xunit tests. One thesaurus service on a free loopback port serves every test.
 * Each test's constructor sets fresh storage, a dark theme, available speech engines, OK answers
 * and the invariant culture, and records the device's output and the service's queries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using Microsoft.Phone;
using Phone;
using ThesaurusService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test drives the app as the host example does, on a fresh device, against the service stand-in.</summary>
    public abstract class PhoneTest
    {
        static readonly Thesaurus Data = new Thesaurus(Path.Combine(AppContext.BaseDirectory, "synsets.txt"));
        /// <summary>
        /// Service and the PhoneDevice settings are static and reset by each constructor, which is
        /// why test parallelization is switched off for the assembly.
        /// </summary>
        protected static readonly Server Service = StartService();
        protected readonly List<string> Said = new List<string>();
        protected readonly List<string> Requests = new List<string>();

        protected PhoneTest()
        {
            PhoneDevice.Output = Said.Add;
            // A new folder per test, so stored settings from one test never reach another.
            PhoneDevice.StorageFolder = Path.Combine(Path.GetTempPath(), "phone-test-" + Guid.NewGuid());
            PhoneDevice.LightTheme = false;
            PhoneDevice.SpeechEngines = true;
            PhoneDevice.Answer = MessageBoxResult.OK;
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            // Each query string is recorded and then answered from the synsets file loaded once
            // into Data; tests wrap or replace this delegate to observe or break the service.
            Service.Answer = query => { Requests.Add(query.ToString()); return Data.Answer(query); };
        }

        /// <summary>Starts the app and searches the term as the user does.</summary>
        protected static TextPhone Searched(string term)
        {
            var phone = new TextPhone();
            phone.Do("type txtSearchInput " + term);
            phone.Do("tap btnSubmit");
            return phone;
        }

        static Server StartService()
        {
            // Port 0 lets the OS pick a free port. The probe is stopped and that port is handed to
            // Server, and the URL ends in q= so that the term follows directly.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("THESAURUS_API_URL", "http://127.0.0.1:" + port + "/synonyme/search?format=application/json&q=");
            return new Server(port, null);
        }
    }
}
