using System;
using System.Collections.Generic;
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
        public void BaseStarterContentComesFromTheBundleServerInTheResourceQuality()
        {
            PlayerLoop.Reset();
            string quality = QualityResourcesController.GetCurrResourceQuality();
            // Buildings is offered only quality-independent; music and sound are not in the starter set.
            var bundles = new Dictionary<string, int> { { "base", 1 }, { "BuildingsQualityIndependent", 2 }, { "MusicBase" + quality, 3 } };
            foreach (string name in new[] { "AsteroidsBase", "AsteroidsOther", "StarbasesBase", "StarbaseWeaponsSmall", "StarbaseWeaponsCommon" })
                bundles.Add(name + quality, 4);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var requested = new List<string>();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            new Thread(() => Serve(server, bundles, requested)) { IsBackground = true }.Start();
            try
            {
                // A desktop player: its atlases are managed, and loaded with the starter content.
                AppGlobalVariables.MobileUI = false;
                AppGlobalVariables.UseDLC = true;
                ConfigMaster.BundlesSets = new[] { new ConfigMaster.BundlesSet { SceneBundlesRemotePathWindows = url, AssetBundlesRemotePathWindows = url } };
                new GameObject("main").AddComponent<MonoBehaviourInstance>();
                new GameObject("DLC").AddComponent<DLC>().Init();
                AtlasManager.PreloadAtlases();
                RunFramesUntil(() => Count(requested, "checksums.txt") == 2);
                DateTime answered = DateTime.UtcNow.AddSeconds(0.5);
                RunFramesUntil(() => DateTime.UtcNow > answered);
                Assert.False(LoadingSceneController.IsBaseStarterAvailable);

                bool done = false;
                MonoBehaviourInstance.Instance.StartCoroutine(Then(LoadingSceneController.Instance.LoadingBaseStarterBundles(), () => done = true));
                RunFramesUntil(() => done);

                Assert.True(LoadingSceneController.IsBaseStarterAvailable);
                Assert.Equal(1, Count(requested, "BuildingsQualityIndependent.txt"));
                Assert.Equal(0, Count(requested, "MusicBase" + quality + ".txt"));
                Assert.NotNull(DLC.Load("Buildings/Mine", "Buildings"));
            }
            finally
            {
                AppGlobalVariables.UseDLC = false;
                AppGlobalVariables.MobileUI = true;
                server.Close();
            }
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator loading, Action after)
        {
            yield return MonoBehaviourInstance.Instance.StartCoroutine(loading);
            after();
        }

        static int Count(List<string> requested, string path)
        {
            lock (requested) return requested.FindAll(p => p == path).Count;
        }

        static void RunFramesUntil(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                PlayerLoop.RunFrame();
                Thread.Sleep(10);
            }
        }

        // The bundle server: the checksums of what it holds, and any bundle it holds.
        static void Serve(HttpListener server, Dictionary<string, int> bundles, List<string> requested)
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    string path = context.Request.Url.AbsolutePath.TrimStart('/');
                    lock (requested) requested.Add(path);
                    string name = path.Replace(".txt", "");
                    byte[] body = null;
                    if (path == "checksums.txt")
                        body = Encoding.UTF8.GetBytes("{" + string.Join(",", new List<string>(bundles.Keys).ConvertAll(k => "\"" + k + "\":" + bundles[k])) + "}");
                    else if (bundles.ContainsKey(name))
                        body = Encoding.UTF8.GetBytes("bundle " + name);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null)
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was closed.
            }
        }
    }
}
