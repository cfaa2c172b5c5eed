using System;
using System.Linq;
using BeldeMex;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The homeland's room: private messages to its players, leaving, the leaderboard, settings and tools.</summary>
    public class HomelandRoomTests : GameTest, IDisposable
    {
        const string Dia = "Canvas/PointToPlayerDia";

        public new void Dispose()
        {
            PhotonStandIn.Reset();
            (Data.IsSubject, Data.IsInBeldeMex, Data.BeldeMex_LoginID, Constants.WorldBase_url) = (false, false, -1, null);
            base.Dispose();
        }

        [Fact]
        public void APrivateMessageFindsAPlayerByNameAndTheCooldownBlocksTheNext()
        {
            string me = EnterHomeland();
            var other = OtherPlayerJoins();
            OtherPlayerJoins("900002", "小雨");
            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");
            Do($"type {Dia}/inputField 无人");
            Assert.True(Active(Dia + "/noUserObj"));
            Do($"type {Dia}/inputField 星");
            Assert.False(Active(Dia + "/noUserObj"));
            Assert.Equal(new[] { "900001" }, Rows(Dia + "/playerList").Select(r => r.name));   // not 小雨, never myself

            Do($"click {Dia}/playerList/900001");
            Assert.Equal("星河", Text(Dia + "/inputField"));
            Assert.False(Active(Dia + "/playerList"));
            Do($"click {Dia}/DialogueCtrl/box/list/diaPrefab(Clone)");
            Assert.Equal((other.ActorNumber, "SendDialogueMessage"), PhotonStandIn.RpcsToOthers.Select(r => (r.target, r.method)).Single());
            Assert.Equal(new object[] { me, "0" }, PhotonStandIn.RpcsToOthers[0].args);
            Assert.Equal("", Text(Dia + "/inputField"));   // the search starts again, empty
            Assert.True(Active(Dia + "/cdImage"));

            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");   // closes
            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");   // refused during the cooldown
            Assert.False(Active(Dia + "/inputField"));
            Wait(61);
            Assert.False(Active(Dia + "/cdImage"));
            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");
            Assert.True(Active(Dia + "/inputField"));
        }
    }
}
