// Stand-in for Mono.Android's Java.Lang, Java.Interop, Java.Security, Javax.Crypto,
// Android.Security.Keystore and Android.Runtime: only the members the Android head calls.
// The AndroidKeyStore keeps its AES keys in a file of the phone's data folder, and
// Cipher "AES/GCM/NoPadding" is System.Security.Cryptography.AesGcm (the tag after the ciphertext).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Android.Host;
using Newtonsoft.Json;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() { }
    }

    public class Class : Object
    {
        public Type Type { get; private set; }

        public static Class FromType(Type type) => new Class { Type = type };
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public string Name { get; }

        public ExportAttribute(string name) => Name = name;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        public static T JavaCast<T>(this object instance) where T : class => (T)instance;
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose { Encrypt = 1, Decrypt = 2 }

    public static class KeyProperties
    {
        public const string BlockModeGcm = "GCM";
        public const string EncryptionPaddingNone = "NoPadding";
    }

    public class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        public string KeystoreAlias { get; private set; }

        public class Builder
        {
            readonly KeyGenParameterSpec Spec = new KeyGenParameterSpec();

            public Builder(string keystoreAlias, KeyStorePurpose purposes) => Spec.KeystoreAlias = keystoreAlias;

            public Builder SetBlockModes(params string[] blockModes) => this;
            /// <summary>
            /// The builder keeps only the alias: user authentication and the other settings are
            /// dropped, so no key here ever waits for the user, unlike a key of the AndroidKeyStore
            /// that requires authentication.
            /// </summary>
            public Builder SetUserAuthenticationRequired(bool required) => this;
            public Builder SetUserAuthenticationValidityDurationSeconds(int seconds) => this;
            public Builder SetEncryptionPaddings(params string[] paddings) => this;
            public Builder SetRandomizedEncryptionRequired(bool required) => this;
            public KeyGenParameterSpec Build() => Spec;
        }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec { }
}

namespace Java.Security
{
    public interface IKey { }

    public class InvalidAlgorithmParameterException : Exception { }

    /// <summary>The AndroidKeyStore: secret keys by alias, kept in the phone's data folder.</summary>
    public class KeyStore : Java.Lang.Object
    {
        static string FilePath => Phone.PathOf("android_keystore.json");

        internal static Dictionary<string, string> Entries =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        internal static void Save(Dictionary<string, string> entries) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries));

        public static KeyStore GetInstance(string type) => new KeyStore();

        /// <summary>
        /// Load does nothing here, and the other members work without it; on Android, using a
        /// KeyStore that has not been loaded throws KeyStoreException.
        /// </summary>
        public void Load(object param) { }

        public void DeleteEntry(string alias)
        {
            var entries = Entries;
            entries.Remove(alias);
            Save(entries);
        }

        public IKey GetKey(string alias, char[] password) =>
            Entries.TryGetValue(alias, out string key) ? new Javax.Crypto.SecretKey(Convert.FromBase64String(key)) : null;
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey : Java.Security.IKey { }

    public class SecretKey : Java.Lang.Object, ISecretKey
    {
        internal byte[] Encoded { get; }

        internal SecretKey(byte[] encoded) => Encoded = encoded;
    }

    public class KeyGenerator : Java.Lang.Object
    {
        string Alias;

        public static KeyGenerator GetInstance(string algorithm, string provider) => new KeyGenerator();

        public void Init(Java.Security.Spec.IAlgorithmParameterSpec spec) => Alias = ((Android.Security.Keystore.KeyGenParameterSpec)spec).KeystoreAlias;

        public ISecretKey GenerateKey()
        {
            var key = RandomNumberGenerator.GetBytes(32);
            var entries = Java.Security.KeyStore.Entries;
            entries[Alias] = Convert.ToBase64String(key);
            Java.Security.KeyStore.Save(entries);
            return new SecretKey(key);
        }
    }

    public enum CipherMode { EncryptMode = 1, DecryptMode = 2 }

    /// <summary>"AES/GCM/NoPadding": the 16-byte tag follows the ciphertext, as in Java.</summary>
    public class Cipher : Java.Lang.Object
    {
        CipherMode Mode;
        byte[] Key, Iv;

        public static Cipher GetInstance(string transformation) => new Cipher();

        /// <summary>
        /// Any IV the caller passes is used for encryption too, whereas the AndroidKeyStore, with
        /// randomized encryption required by default, rejects a caller's IV in encrypt mode with
        /// InvalidAlgorithmParameterException.
        /// </summary>
        public void Init(CipherMode mode, Java.Security.IKey key, Java.Security.Spec.IAlgorithmParameterSpec spec)
        {
            Mode = mode;
            Key = ((SecretKey)key).Encoded;
            Iv = ((Spec.GCMParameterSpec)spec).GetIV();
        }

        public byte[] DoFinal(byte[] input)
        {
            using var aes = new AesGcm(Key, 16);
            if (Mode == CipherMode.EncryptMode)
            {
                var output = new byte[input.Length + 16];
                aes.Encrypt(Iv, input, output.AsSpan(0, input.Length), output.AsSpan(input.Length));
                return output;
            }
            var plain = new byte[input.Length - 16];
            // A wrong tag throws .NET's CryptographicException here, where Java's Cipher throws
            // AEADBadTagException.
            aes.Decrypt(Iv, input.AsSpan(0, plain.Length), input.AsSpan(plain.Length), plain);
            return plain;
        }
    }
}

namespace Javax.Crypto.Spec
{
    public class GCMParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        readonly byte[] Iv;

        public GCMParameterSpec(int tLen, byte[] src) => Iv = src;

        public byte[] GetIV() => Iv;
    }

    public class IvParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        public IvParameterSpec(byte[] iv) { }
    }
}
