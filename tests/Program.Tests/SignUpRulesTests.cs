/*
 * Loads a two-word banned list into the word filter, then checks that a name containing a listed
 * word comes back masked with '*' and a name without one comes back unchanged.
 */
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class SignUpRulesTests
    {
        [Fact]
        public void BannedWordIsMaskedSoSignUpRefusesTheName()
        {
            IllegalWordDetection.Instance.ReadText(new TextAsset("badword\nrude"));
            string masked = IllegalWordDetection.Filter("a badword here", "*");
            Assert.Contains("*", masked);
            Assert.DoesNotContain("badword", masked);
            Assert.Equal("a clean name", IllegalWordDetection.Filter("a clean name", "*"));
        }
    }
}
