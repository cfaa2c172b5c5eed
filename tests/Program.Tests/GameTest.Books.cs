using System;
using ProgramServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public abstract partial class GameTest
    {
        protected static long InDays(double days) => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)(days * 86400);

        /// <summary>A registered user of the ToC school (so the English exercise types show), with the cards granted for a year.</summary>
        protected static string Student(params string[] cards)
        {
            var (account, _) = Register();
            foreach (var card in cards) Server.GrantCard(account, card, InDays(365));
            lock (Server.State) Server.State.Users[account].School = "AI智学馆(zallerel)";
            return account;
        }

        /// <summary>Active, and false while the object does not exist yet.</summary>
        protected static bool Shows(string path)
        {
            try { return Active(path); } catch (InvalidOperationException) { return false; }
        }

        /// <summary>Runs a rule of the server's textbook state under its lock.</summary>
        protected static T Books<T>(Func<State, T> f)
        {
            lock (Server.State) return f(Server.State);
        }
    }
}
