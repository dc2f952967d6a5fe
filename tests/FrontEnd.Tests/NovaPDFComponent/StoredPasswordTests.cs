using CryptUtil;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;
using Xunit;

namespace FrontEnd.Tests.NovaPDFComponentTests
{
    public class StoredPasswordTests
    {
        // A typed password is stored encrypted and an unset one stays "" (the save checks test it
        // for emptiness and decrypt it); retyping the same password must not mark the preset as modified.
        [Fact]
        public void PasswordViewStoresEncryptedAndIgnoresAnUnchangedText()
        {
            AfterSaveCopyPreset preset = new AfterSaveCopyPreset();
            preset.Default();
            AfterSaveCopyComponent component = new AfterSaveCopyComponent { CurrentPreset = preset };
            int modifications = 0;
            component.PreModifyEvent += (sender, info) => modifications++;

            Assert.Equal(string.Empty, preset.DestinationPassword);
            component.SourcePasswordView = "secret";
            string stored = preset.SourcePassword;
            component.SourcePasswordView = "secret";

            Assert.NotEqual("secret", stored);
            Assert.Equal("secret", NovaCryptUtil.DecryptString(stored, "ENCRYPTION_KEY_PLACEHOLDER"));
            Assert.Same(stored, preset.SourcePassword);
            Assert.Equal(1, modifications);
        }
    }
}
