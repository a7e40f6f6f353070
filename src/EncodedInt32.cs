/// <summary>
/// Keeps an int, in memory and in DataVault, as two XOR-masked copies: the bitwise complement XORed
/// with one key, and the plain value XORed with another. Converting back to int undoes the first
/// mask, since ~(~i ^ K ^ K) equals i, and compares the result with the second copy. On a mismatch
/// it sets the static IsCheater flag and logs one error, but still returns the decoded value;
/// ToString decodes without this check. Restore turns a pair of zeros, which is what missing keys
/// read as, into a proper encoding of 0, because a raw zero pair would fail the check.
/// </summary>
public struct EncodedInt32
{
    const int ENCODE_KEY = 1702;
    const int CONTROL_KEY = 2071;

    int encodedValue;
    int controlValue;

    public EncodedInt32(int i = 0)
    {
        encodedValue = ~i ^ ENCODE_KEY;
        controlValue = i ^ CONTROL_KEY;
    }

    EncodedInt32(int encodedValue, int controlValue)
    {
        this.encodedValue = encodedValue;
        this.controlValue = controlValue;
    }

    public static bool IsCheater { get; private set; }

    public override string ToString()
    {
        return (~(encodedValue ^ ENCODE_KEY)).ToString();
    }

    static void Cheater()
    {
        if (!IsCheater)
        {
            IsCheater = true;
            ALNOMEX.Log.Error("Cheater!");
        }
    }

    public void Store(string key)
    {
        DataVault.SetValue(key + "_enc", encodedValue);
        DataVault.SetValue(key + "_con", controlValue);
    }

    public static EncodedInt32 Restore(string key)
    {
        var encodedValue = DataVault.GetInt32(key + "_enc", 0);
        var controlValue = DataVault.GetInt32(key + "_con", 0);
        if (encodedValue == 0 && controlValue == 0) return new EncodedInt32(0);
        return new EncodedInt32(encodedValue, controlValue);
    }

    public static implicit operator EncodedInt32(int i)
    {
        return new EncodedInt32(i);
    }

    public static implicit operator int(EncodedInt32 ei)
    {
        var i = ~(ei.encodedValue ^ ENCODE_KEY);
        if (i != (ei.controlValue ^ CONTROL_KEY))
        {
            Cheater();
        }
        return i;
    }
}
