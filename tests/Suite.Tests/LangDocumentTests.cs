/*
 * Checks that FormUpdateAsk puts the proxy dialog's texts into a language document, and that a
 * changed text reaches FormSetupUser through the document that FormUpdateAsk keeps. It then checks
 * that ProxyParamUser stores the password in the user registry key as bytes and reads it back as
 * the same string.
 */
using System.Reflection;
using System.Xml;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class LangDocumentTests
    {
        [Fact]
        public void UpdateAskCarriesTheProxyDialogsTextsBothWays()
        {
            ServiceStandIn.RunWithin(30, () =>
            {
                XmlDocument doc = LangManager.NewDocument;
                // Built on a document element, the form writes its texts into that document,
                // including a nested document for FormSetupUser.
                new FormUpdateAsk(doc.DocumentElement);
                XmlElement setup = (XmlElement)doc.SelectSingleNode("/Language/FormUpdateAsk/LangDocument/FormSetupUser");
                Assert.Equal("Proxy Server", setup.GetAttribute("Text"));
                Assert.Equal("Connect through a proxy server", setup["CheckProxy"].GetAttribute("Text"));

                setup.SetAttribute("Text", "Proxyserver");
                FormUpdateAsk ask = new FormUpdateAsk(1f, new ProxySetup(), false);
                LangManager.PullControl(doc.DocumentElement, ask);
                // The private field is read by reflection to reach the nested document that was
                // pulled into the form.
                CtrlLangDocument held = (CtrlLangDocument)typeof(FormUpdateAsk).GetField("LangDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ask);

                FormSetupUser shown = new FormSetupUser(1f, new ProxyParamUser());
                LangManager.PullControl(held.Document.DocumentElement, shown);
                Assert.Equal("Proxyserver", shown.Text);
            });

            // The dialog's settings are saved with the password encrypted, not as plain text.
            ProxyParamUser user = new ProxyParamUser();
            user.UseProxy = user.UseCredential = true;
            user.ProxyHost = "proxy.example";
            user.ProxyPort = 3128;
            user.CredUser = "ann";
            user.CredPass = "Secret-1";
            user.Write();
            WorkRegKey key = new WorkRegKey(WorkRegType.User, WorkRegMode.ReadOnly);
            Assert.True(WorkReg.KeyRoot(key) && key.StepIn("Proxy"));
            // The stored value must be a byte array, not the password as a string.
            Assert.IsType<byte[]>(key.Key.GetValue("CredPass"));
            key.Close();
            ProxyParamUser back = new ProxyParamUser();
            back.Read();
            Assert.Equal("Secret-1", back.CredPass);
            // Writing default settings afterwards resets what this test stored.
            new ProxyParamUser().Write();
        }
    }
}
