using Xunit;

namespace SollaRia.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostStartsXamarinForms()
        {
            SollaRia.Host.Program.Main(new string[0]);
            Assert.True(Xamarin.Forms.Forms.IsInitialized);
        }
    }
}
