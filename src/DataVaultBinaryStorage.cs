/*
 * Places the vault block in a save stream so it can be reached out of order. PrepareSave reserves
 * a slot early in the stream. Save later writes the vault and patches that slot with the block's
 * start. LoadPrepared follows the slot to restore the vault before the data after the slot is
 * read, and Load later skips the stored block using its recorded end position. Write and read
 * calls must pair up in the same stream order, and both streams must support seeking.
 */
using System.IO;

public static class DataVaultBinaryStorage
{

    static byte[] VaultFencePrepared = System.Text.Encoding.ASCII.GetBytes("<vault_prepared>");
    static byte[] VaultFenceStorage = System.Text.Encoding.ASCII.GetBytes("<v.storage>");

    /// <summary>
    /// Returns the position of an eight-byte zero slot between two markers; Save must later receive
    /// this value to fill the slot in.
    /// </summary>
    public static long PrepareSave(BinaryWriter writer)
    {
        writer.WriteFence(VaultFencePrepared);
        writer.Flush();

        var preparedDataPos = writer.BaseStream.Position;
        writer.Write(0L);//prepared data stored (size saved at preparedDataPos position)

        writer.WriteFence(VaultFencePrepared);
        writer.Flush();

        return preparedDataPos;
    }

    public static void LoadPrepared(BinaryReader reader)
    {
        reader.ReadFence(VaultFencePrepared);
        var preparedDataPos = reader.ReadInt64();
        reader.ReadFence(VaultFencePrepared);
        // Remembers where the main data continues, so the reader can jump to the vault and return.
        var mainDataPos = reader.BaseStream.Position;

        reader.BaseStream.Position = preparedDataPos;
        DataVault.Restore(reader);

        reader.BaseStream.Position = mainDataPos;
    }

    public static void Save(BinaryWriter writer, long preparedDataPos)
    {
        writer.WriteFence(VaultFenceStorage);
        writer.Flush();
        // This slot will hold the end of the vault block, so Load can jump over the block without
        // parsing it.
        var positionJump = writer.BaseStream.Position;
        writer.Write(0L);//position jump stored (size saved at positionJump position)
        writer.Flush();

        var dataBegin = writer.BaseStream.Position;

        DataVault.Store(writer);
        writer.Flush();

        var dataEnd = writer.BaseStream.Position;

        // Back-patching moves the position backwards twice, which is why the final step seeks to
        // dataEnd before writing the closing marker.
        writer.BaseStream.Position = positionJump;
        writer.Write(dataEnd);//position jump stored
        writer.Flush();

        writer.BaseStream.Position = preparedDataPos;
        writer.Write(dataBegin);//prepared data position stored
        writer.Flush();

        writer.BaseStream.Position = dataEnd;
        writer.WriteFence(VaultFenceStorage);
        writer.Flush();
    }

    /// <summary>
    /// Skips the block written by Save: it reads the end position, seeks there, then reads the
    /// closing marker. The vault itself is loaded only by LoadPrepared.
    /// </summary>
    public static void Load(BinaryReader reader)
    {
        reader.ReadFence(VaultFenceStorage);

        var dataEnd = reader.ReadInt64();

        reader.BaseStream.Position = dataEnd;
        reader.ReadFence(VaultFenceStorage);
    }

}
