using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using ServiceClient.ActivationWebService;
using ServiceClient.WAFService;
using Stubs.ActivationService;
using Stubs.ProfileService;
using Xunit;

namespace FrontEnd.Tests.Services
{
    public class ServiceClientTests
    {
        [Fact]
        public void ProfileServiceClientStoresAndReturnsALargePreset()
        {
            int port = TestEnvironment.FreePort();
            using (ProfileServiceStandIn service = new ProfileServiceStandIn())
            {
                service.Start(port);
                WAFServiceContractClient client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", "http://localhost:" + port + "/novaPDF8Service/Soap");
                Preset preset = new Preset { Id = Guid.NewGuid(), Name = "Profile", IsProfile = true, Data = "<Preset>" + new string('x', 100000) + "</Preset>" };
                User user = new User { Id = Guid.NewGuid(), Name = "user", Domain = "HOST" };

                Assert.Equal("", client.SaveCompletePresetTree(new PresetTreeData { User = user, Presets = new Collection<Preset> { preset }, Links = new Collection<Link>() }, "oem"));

                Preset stored = client.GetPreset(preset.Id, "oem");
                Assert.Equal(preset.Data, stored.Data);
                Assert.Equal(user.Id, stored.Owner);
                Assert.Null(client.GetPreset(preset.Id, "other"));
                client.Close();
            }
        }

        [Fact]
        public void ActivationServiceRefusesActivationAndDeactivation()
        {
            using (ActivationServiceStandIn service = new ActivationServiceStandIn())
            {
                service.Start(TestEnvironment.FreePort());
                ActivationAPIService client = new ActivationAPIService { Url = service.Url };

                string activation = client.Activate("KEY", "oem", "HWID", 1, new[] { "Version=8" }, false);
                string deactivation = client.DeactivateEx("KEY", "oem", "HWID", new[] { "Version=8" });

                Assert.NotEqual("0", XElement.Parse(activation).Element("ResponseCode").Value);
                Assert.NotEqual("0", XElement.Parse(deactivation).Element("ResponseCode").Value);
            }
        }
    }
}
