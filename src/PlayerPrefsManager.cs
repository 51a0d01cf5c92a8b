/*
 * Wraps PlayerPrefs for two values: the active car id, stored as plain text, and the money, stored
 * as an encrypted decimal string.
 */
using UnityEngine;

public static class PlayerPrefsManager
{
    const string ACTIVE_CAR_ID_KEY = "ActiveCarId";
    const string MONEY_KEY = "Money";

    public static string ActiveCarId
    {
        get { return PlayerPrefs.GetString(ACTIVE_CAR_ID_KEY, string.Empty); }
        set { PlayerPrefs.SetString(ACTIVE_CAR_ID_KEY, value); }
    }

    // Saved encrypted, like the purchase flags.
    public static int money
    {
        get
        {
            // With no saved money the balance is 0, and no decryption is tried.
            if (!PlayerPrefs.HasKey(MONEY_KEY))
            {
                return 0;
            }
            // A stored value that is not valid Base64, or does not decrypt to an integer, makes
            // this throw.
            return int.Parse(Encryption.Decrypt(PlayerPrefs.GetString(MONEY_KEY, string.Empty)));
        }
        set { PlayerPrefs.SetString(MONEY_KEY, Encryption.Encrypt(value.ToString())); }
    }
}
