using SollaRia.Helpers;
using Xunit;

namespace SollaRia.Tests
{
    public class SessionTests
    {
        [Fact]
        public void J01_IntroCarouselLeadsToLogin()
        {
            using var run = new AppRun();
            Assert.StartsWith("== IntroCarousel", run.Screen);
            Assert.Contains("Immigration", run.Screen);
            var screen = run.Do("pick CarouselView 7");
            Assert.Contains("Get started", screen);
            Assert.StartsWith("== LoginPage", run.Do("tap Get started"));
        }

        [Fact]
        public void J03_LoginOpensTheDashboardAndIsKeptForTheNextStart()
        {
            using var run = new AppRun();
            var screen = run.LogIn();
            Assert.StartsWith("== DashboardPage", screen);
            Assert.Contains("Paris", screen);
            Assert.Contains("Accommodation", screen);
            Assert.Equal(AppRun.Anna, Settings.LoginEmail);

            run.Restart();
            Assert.StartsWith("== DashboardPage", run.Screen);
        }
    }
}
