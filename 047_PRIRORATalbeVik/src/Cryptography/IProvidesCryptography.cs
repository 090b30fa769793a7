namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary> An interface used to make hooks into the operating systems cryptography functionality. </summary>
    public interface IProvidesCryptography
    {
        string Encrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal);
        string Decrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal);
    }

    /// <summary> Protection scope. </summary>
    public enum ProtectionScope
    {
        Universal = 0,
        PerProductPerMachine = 1,
        PerProductPerUserPerMachine = 2,
        /// <summary>
        /// CurrentUser and LocalMachine are aliases with the values 2 and 1. They compare equal to
        /// the per-product scopes, and ToString may print either name.
        /// </summary>
        CurrentUser = PerProductPerUserPerMachine,
        LocalMachine = PerProductPerMachine,
    }
}
