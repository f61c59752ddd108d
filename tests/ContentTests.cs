using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class ContentTests
    {
        [Fact]
        public void BaseStarterContentComesFromTheFirstBundleServerInTheResourceQuality()
        {
            PlayerLoop.Reset();
            string q = QualityResourcesController.GetCurrResourceQuality();
            // Buildings is offered only quality-independent; music is not in the starter set.
            string held = "base,BuildingsQualityIndependent,MusicBase" + q + ",AsteroidsBase" + q + ",AsteroidsOther" + q +
                ",StarbasesBase" + q + ",StarbaseWeaponsSmall" + q + ",StarbaseWeaponsCommon" + q;
            var requested = new List<string>();
            string url;
            HttpListener server = StartServer(held, requested, null, out url);
            bool mobile = AppGlobalVariables.MobileUI, useDlc = AppGlobalVariables.UseDLC;
            try
            {
                // A desktop player: its atlases are managed, and loaded with the starter content.
                AppGlobalVariables.MobileUI = false;
                AppGlobalVariables.UseDLC = true;
                // The second bundle server is for a failed download from the first; none fails here.
                ConfigMaster.BundlesSets = new[] { new ConfigMaster.BundlesSet { SceneBundlesRemotePathWindows = url, AssetBundlesRemotePathWindows = url },
                    new ConfigMaster.BundlesSet { SceneBundlesRemotePathWindows = url + "second/", AssetBundlesRemotePathWindows = url + "second/" } };
                InitContent(requested);
                Assert.False(LoadingSceneController.IsBaseStarterAvailable);

                LoadStarterBundles();

                Assert.True(LoadingSceneController.IsBaseStarterAvailable);
                Assert.Equal(1, Count(requested, "BuildingsQualityIndependent"));
                Assert.DoesNotContain(requested, p => p.StartsWith("second/"));
                Assert.Equal(0, Count(requested, "MusicBase" + q));
                Assert.NotNull(DLC.Load("Buildings/Mine", "Buildings"));
                // The login scene after a sign-out inits it again; the bundles loaded stay.
                DLC.Instance.Init();
                Assert.NotNull(DLC.Load("Buildings/Mine", "Buildings"));
            }
            finally
            {
                AppGlobalVariables.UseDLC = useDlc;
                AppGlobalVariables.MobileUI = mobile;
                server.Close();
            }
        }

        [Fact]
        public void AStarterBundleWhoseDownloadsAllFailedIsDownloadedAgainByTheNextSignIn()
        {
            PlayerLoop.Reset();
            string q = QualityResourcesController.GetCurrResourceQuality();
            string held = "base,BuildingsQualityIndependent,AsteroidsBase" + q + ",AsteroidsOther" + q +
                ",StarbasesBase" + q + ",StarbaseWeaponsSmall" + q + ",StarbaseWeaponsCommon" + q;
            // The server lists the asteroids' bundle but fails to send it until it is back.
            var missing = new List<string> { "AsteroidsBase" + q };
            var requested = new List<string>();
            string url;
            HttpListener server = StartServer(held, requested, missing, out url);
            bool mobile = AppGlobalVariables.MobileUI, useDlc = AppGlobalVariables.UseDLC;
            try
            {
                AppGlobalVariables.MobileUI = false;
                AppGlobalVariables.UseDLC = true;
                ConfigMaster.BundlesSets = new[] { new ConfigMaster.BundlesSet { SceneBundlesRemotePathWindows = url, AssetBundlesRemotePathWindows = url } };
                InitContent(requested);

                LoadStarterBundles();
                Assert.Equal(5, Count(requested, "AsteroidsBase" + q));
                Assert.False(LoadingSceneController.IsBaseStarterAvailable);

                // The login scene after a sign-out inits the content again and loads the starter set.
                lock (requested) missing.Clear();
                DLC.Instance.Init();
                LoadStarterBundles();
                Assert.Equal(6, Count(requested, "AsteroidsBase" + q));
                Assert.True(LoadingSceneController.IsBaseStarterAvailable);
            }
            finally
            {
                AppGlobalVariables.UseDLC = useDlc;
                AppGlobalVariables.MobileUI = mobile;
                server.Close();
            }
        }

        [Fact]
        public void OnlyTheLowestGraphicsLevelTakesLowResourcesAndASetOverrideWins()
        {
            // The build settings of a run set the override; -1 leaves it unset.
            int set = AppGlobalVariables.OverridenQualityLevel;
            try
            {
                AppGlobalVariables.OverridenQualityLevel = -1;
                Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { 0, 1, 2, 3 }.Select(QualityResourcesController.GetResourceQualityIndByQuality));
                AppGlobalVariables.OverridenQualityLevel = 0;
                Assert.Equal(0, QualityResourcesController.GetResourceQualityIndByQuality(3));
            }
            finally
            {
                AppGlobalVariables.OverridenQualityLevel = set;
            }
        }

        // The content's start (DLC.Init): both checksums asked for, and their answers read.
        static void InitContent(List<string> requested)
        {
            new GameObject("main").AddComponent<MonoBehaviourInstance>();
            new GameObject("DLC").AddComponent<DLC>().Init();
            Frames.RunUntil(() => Count(requested, "checksums") == 2);
            DateTime answered = DateTime.UtcNow.AddSeconds(0.5);
            Frames.RunUntil(() => DateTime.UtcNow > answered);
        }

        // The loading scene's download of the base's starter bundles, run to its end.
        static void LoadStarterBundles()
        {
            bool done = false;
            MonoBehaviourInstance.Instance.StartCoroutine(Then(LoadingSceneController.Instance.LoadingBaseStarterBundles(), () => done = true));
            Frames.RunUntil(() => done);
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator loading, Action after)
        {
            yield return MonoBehaviourInstance.Instance.StartCoroutine(loading);
            after();
        }

        static int Count(List<string> requested, string name)
        {
            lock (requested) return requested.FindAll(p => p == name).Count;
        }

        // Starts the bundle server on a free port of this machine and gives its address.
        static HttpListener StartServer(string held, List<string> requested, List<string> missing, out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            new Thread(() => Serve(server, held, requested, missing)) { IsBackground = true }.Start();
            return server;
        }

        // The bundle server: "<name>.txt" for each bundle it holds, and their checksums; a missing one is listed but not sent.
        static void Serve(HttpListener server, string held, List<string> requested, List<string> missing = null)
        {
            var names = new List<string>(held.Split(','));
            while (server.IsListening)
            {
                HttpListenerContext context;
                try { context = server.GetContext(); } catch (Exception) { return; }
                string name = context.Request.Url.AbsolutePath.Trim('/').Replace(".txt", "");
                bool gone;
                lock (requested)
                {
                    requested.Add(name);
                    gone = missing != null && missing.Contains(name);
                }
                string body = name == "checksums" ? "{\"" + string.Join("\":1,\"", names.ToArray()) + "\":1}" : names.Contains(name) && !gone ? name : null;
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
