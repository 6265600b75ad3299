using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Ixledor.Library;
using Xunit;

namespace Ixledor.Tests
{
    public class LicensingTests
    {
        public LicensingTests()
        {
            TestSandbox.Enter();
        }

        private static void SetEdition(LicenseManager manager, int edition)
        {
            typeof(LicenseManager).GetField("edition", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, edition);
        }

        /// <summary>
        /// Feature 3 needs edition 2, 3 or 4; features 2 and 4 to 10 need 2 or 3; 11 needs 2.
        /// </summary>
        [Fact]
        public void FeaturesFollowTheEdition()
        {
            LicenseManager manager = new LicenseManager();
            int[] features = { 2, 3, 6, 10, 11, 12 };
            bool[][] expected = {
                new[] { false, false, false, false, false, false },
                new[] { true, true, true, true, true, false },
                new[] { true, true, true, true, false, false },
                new[] { false, true, false, false, false, false } };
            for (int edition = 1; edition <= 4; edition++)
            {
                SetEdition(manager, edition);
                for (int i = 0; i < features.Length; i++)
                {
                    Assert.True(expected[edition - 1][i] == manager.IsFeatureEnabled(features[i]), "edition " + edition + ", feature " + features[i]);
                }
            }
        }

        /// <summary>
        /// An empty key and a key the stores do not sign are refused with their messages, and the
        /// edition stays 1; entry data with the ticket family prefix but not the ticket prefix is
        /// unreadable.
        /// </summary>
        [Fact]
        public void ValidateRefusesEmptyUnknownAndWrongTicketKeys()
        {
            LicenseManager manager = new LicenseManager();

            LicenseManager.ValidationResult empty = manager.Activate("  ", "someone@example.com");
            Assert.False(empty.IsValid);
            Assert.Equal(LicenseStatus.ERROR, empty.Status);
            Assert.Equal(StringTable.GetString(411567715), empty.Message);

            string key = "0123456789ABCDEFGHJKLM-0000002-C123ABCDEF";
            LicenseManager.ValidationResult unknown = manager.Activate(key, "someone@example.com");
            Assert.False(unknown.IsValid);
            Assert.Equal(LicenseStatus.ERROR, unknown.Status);
            Assert.Equal(StringTable.GetString(411567661), unknown.Message);
            Assert.Equal(1, manager.GetEdition());
            Assert.Equal(string.Empty, manager.GetLicenseKey());
            // The key was read as far as the signature check, which refused it.
            string info;
            Assert.False(manager.primaryStore.ValidateKey(key, out info));
            Assert.Contains("Sig success pubkey: False", info);

            MethodInfo parse = typeof(LicenseManager).GetMethod("ParseLicenseData", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Null(parse.Invoke(manager, new object[] { StringTable.GetString(411623630) + StringTable.GetString(411567703) + "name" }));
            Assert.NotNull(parse.Invoke(manager, new object[] { StringTable.GetString(411610322) + StringTable.GetString(411567703) + "name" }));
        }

        /// <summary>
        /// The cached list is Base64 of XOR-152 raw Deflate of a count and the serials; both stores
        /// get it and refuse a key with a listed serial before its signature is checked. An
        /// unreadable file gives an empty list.
        /// </summary>
        [Fact]
        public void BlockedSerialFileIsDecodedAndApplied()
        {
            string path = Directories.Cache + StringTable.GetString(411573329);
            Directory.CreateDirectory(Directories.Cache);
            MemoryStream packed = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
            {
                foreach (long value in new long[] { 2, 5, 1234567890123L })
                {
                    deflate.Write(BitConverter.GetBytes(value), 0, 8);
                }
            }
            byte[] data = packed.ToArray();
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= 152;
            }
            File.WriteAllText(path, Convert.ToBase64String(data));
            try
            {
                LicenseManager manager = new LicenseManager();
                Assert.Equal(new long[] { 5, 1234567890123L }, manager.primaryStore.GetRevokedNumbers());
                Assert.Equal(new long[] { 5, 1234567890123L }, manager.secondaryStore.GetRevokedNumbers());

                string key = "0123456789ABCDEFGHJKLM-" + KeyCodec.Encode(new BigNumber("1234567890123").ToByteArray()) + "-C123ABCDEF";
                string info;
                Assert.False(manager.secondaryStore.ValidateKey(key, out info));
                Assert.Contains("Serial Index: 1234567890123", info);
                Assert.Contains("revoked", info);
                Assert.DoesNotContain("Sig success", info);

                File.WriteAllText(path, "not base64!");
                Assert.Empty(new LicenseManager().primaryStore.GetRevokedNumbers());
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Use-count and date limits are written to FeatureLimits.xml and read back with their
        /// state; a use-count limit allows uses until its count is spent.
        /// </summary>
        [Fact]
        public void FeatureLimitsSurviveSaveAndReload()
        {
            FeatureLimitManager limits = FeatureLimitManager.GetInstance();
            limits.Register(new Feature(2), "drops");
            limits.Register(new DateLimit(DateTime.Now.AddDays(3)), "trial");
            limits.Register(new DateLimit(DateTime.Now.AddDays(-1)), "ended");
            limits.ResetLimit("drops");
            Assert.True(File.Exists(Directories.Settings + "FeatureLimits.xml"));

            limits.registry.Clear();
            FeatureLimits.SaveFile.OpenSettings();

            Assert.IsType<Feature>(limits.Find("drops"));
            Assert.IsType<DateLimit>(limits.Find("trial"));
            Assert.True(limits.IsLimitExpired("drops"));
            Assert.True(limits.IsLimitExpired("trial"));
            Assert.False(limits.IsLimitExpired("ended"));
            limits.ResetLimit("drops");
            Assert.False(limits.IsLimitExpired("drops"));
        }
    }
}
