using System.Linq;
using AstroLords.Domain;
using AstroLords.Services;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    // The research tree config fills the shared ConfigController.
    [Collection("PlayerLoop")]
    public class ScienceTests
    {
        // lasers (ATTACK) has three levels; mining (CONSTRUCTION) needs lasers at level 2.
        static ScienceStorageInfo Load(string serverData)
        {
            new ScienceConfig(CommandDataConverter.FromJsonStringToCommandData("{\"maxQueueSize\":3,\"categories\":{" +
                "\"ATTACK\":{\"category\":\"ATTACK\",\"items\":[{\"name\":\"lasers\",\"levels\":{\"1\":{\"researchPoints\":100}," +
                "\"2\":{\"researchPoints\":200,\"deuterium\":5},\"3\":{\"researchPoints\":300}}}]}," +
                "\"PROTECTION\":{\"category\":\"PROTECTION\",\"items\":[]},\"LEADERSHIP\":{\"category\":\"LEADERSHIP\",\"items\":[]}," +
                "\"CONSTRUCTION\":{\"category\":\"CONSTRUCTION\",\"items\":[{\"name\":\"mining\",\"levels\":{\"1\":{\"researchPoints\":50," +
                "\"requirements\":[{\"category\":\"ATTACK\",\"name\":\"lasers\",\"level\":2}]}}}]}}}", "sciences config"));
            // As ScienceService loads the storage the server sends.
            ScienceStorageInfo storage = Binding.init<ScienceStorageInfo>();
            storage.ApplyCommandData(CommandDataConverter.FromJsonStringToCommandData(serverData, "sciences"));
            return storage;
        }

        [Fact]
        public void StudyInProgressIsHeldBelowItsTargetAndTheQueueContinuesUpToTheLastLevel()
        {
            ScienceStorageInfo storage = Load("{\"sciences\":[{\"category\":0,\"name\":\"lasers\",\"level\":2,\"state\":4}]," +
                "\"researchingScienceItem\":{\"category\":0,\"name\":\"lasers\",\"level\":2}," +
                "\"queue\":[{\"category\":0,\"name\":\"lasers\"},{\"category\":0,\"name\":\"lasers\"}]}");

            Assert.Equal("ATTACK_lasers", storage.studiedScience.key);
            Assert.Equal(2, storage.studiedScience.nextLevel);
            // The first queued step follows the study in progress; the one past level 3 is dropped.
            Assert.Equal(3, Assert.Single(storage.studiedQueue).level);
            Assert.False(storage.scienceByName("CONSTRUCTION_mining").IsAvailable);

            storage.learnNextScience();
            Assert.Equal(ScienceState.PROGRESSING, storage.studiedScience.state);
            Assert.Empty(storage.studiedQueue);
            storage.learnNextScience();
            Assert.Null(storage.studiedScience);
        }

        [Fact]
        public void ALinkedTopicOpensOnlyOnceItsRequirementIsActivated()
        {
            // state 2: COMPLETED, waiting for activation (level 2 costs deuterium); 3: ACTIVATED.
            Assert.False(Load("{\"sciences\":[{\"category\":0,\"name\":\"lasers\",\"level\":2,\"state\":2}],\"queue\":[]}")
                .scienceByName("CONSTRUCTION_mining").IsAvailable);
            ScienceStorageInfo storage = Load("{\"sciences\":[{\"category\":0,\"name\":\"lasers\",\"level\":2,\"state\":3}],\"queue\":[]}");
            Assert.True(storage.scienceByName("CONSTRUCTION_mining").IsAvailable);
            Assert.True(storage.IsScienceStudied("lasers", 2));
        }

        // The sciences and premium services of the server's new player, as the sign-in reads them (BaseModel.OnLogin,
        // InitPremiumServices, ScienceService.OnServerReady), and the tree shown: its item of the auction science.
        static ScienceItemView ShowTree(CommandData data)
        {
            ScienceService.instance.OnLogin();
            SignedInServer.InitPremiumServices(data);
            ScienceService.instance.OnServerReady(data);
            ScienceViewPopup.Show();
            return ScienceViewPopup.Instance.GetComponentsInChildren<ScienceItemView>().Single(view => view.ShownScience != null && view.ShownScience.name == "auction" && view.gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheTreeOpensAndAStudyIsSentFromAScienceInfoPopup()
        {
            SignedInServer.Windows(data =>
            {
                // The tree shows the auction science; its item opens the info popup, whose learn button sends the study.
                var item = ShowTree(data);
                Assert.Equal("auction", item.ShownScience.name);
                item.OnClick();
                PopUpController.Instance.getLastActivePopUp().GetComponent<ScienceItemView>().OnLearnPressed();
                PlayerLoop.RunFrame();

                Assert.NotNull(ServerData.Waiting<AstroLords.Commands.Science.StudyScienceCommand>());
            });
        }
    
        [Fact]
        public void ATreeItemDroppedOnTheStudySlotGoesBackToItsPlaceAndSendsItsStudy()
        {
            SignedInServer.Windows(data =>
            {
                // The auction science's item of the tree is dragged off its place onto the slot of the study in progress: the
                // tree puts it back and the study is sent.
                var item = ShowTree(data);
                Vector3 place = item.transform.localPosition;
                item.transform.localPosition = new Vector3(500, 500, 0);
                var dragging = Frames.Part(item, "_dragging");
                ((DragDropItem)Frames.Part(dragging, "_draggable")).OnDrop((DragDropContainer)Frames.Part(Frames.Part(dragging, "_root"), "_inProgressDropTarget"));
                PlayerLoop.RunFrame();

                Assert.Equal(place, item.transform.localPosition);
                Assert.NotNull(ServerData.Waiting<AstroLords.Commands.Science.StudyScienceCommand>());
            });
        }

        // The queue's item at the index, its info popup opened (ScienceItemView.cs:407-410), whose button sends the changed queue; the
        // server's answer (UpdateScienceQueueCommand, 1996) sets it.
        static void ChangeQueue(int index, string button)
        {
            ((System.Collections.Generic.List<ScienceItemView>)Frames.Part(ScienceViewPopup.Instance, "_shownQueuedItems"))[index].OnClick();
            PopUpController.Instance.getLastActivePopUp().SendMessage(button);
            ServerData.Answer((ServerCommand)1996, a => { });
        }

        [Fact]
        public void ThePilotsTwoQueuedSciencesChangePlacesAndOneIsRemovedFromTheQueue()
        {
            SignedInServer.Pilot(data =>
            {
                // Over a live connection, the tree's queue shows the pilot's two; the first's move-right button swaps them, the new
                // first's remove button takes it out.
                ALNetwork.Connect(null);
                Frames.RunUntil(() => ALNetwork.IsTCPConnected);
                ShowTree(data);
                Assert.Equal(new[] { "pirateraid", "espionage" }, ScienceService.GetQueue());
                ChangeQueue(0, "OnMoveRightPressed");
                Assert.Equal(new[] { "espionage", "pirateraid" }, ScienceService.GetQueue());
                ChangeQueue(0, "OnRemoveFromQueuePressed");
                Assert.Equal(new[] { "pirateraid" }, ScienceService.GetQueue());
            });
        }
    }
}
