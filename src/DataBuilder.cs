/*
 * Converts a fixed set of twenty Data types to and from the protocol buffer wire format using
 * protobuf-net's ProtoWriter and ProtoReader. The base TypeModel asks GetKeyImpl for a type's
 * position in knownTypes, then passes that integer key to Serialize or Deserialize, whose switches
 * route to the matching static Write or Read overload. Each Write emits only members that are not
 * at their default, and writes each child object as a length-prefixed sub-message by calling that
 * child's own Write. Each Read loops over field headers, creates its target on first need, merges
 * into any object it was given, and recurses into child Reads. Every other type here is reached by
 * nesting from Data.Root, and the order of knownTypes must match the case numbers in both
 * switches.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// A sealed TypeModel that holds the whole mapping between the Data types and their fields in
/// static methods. Each Write pairs with the Read for the same type, and both must agree on field
/// numbers and wire types. If a number appears on only one side, the writer never produces it, or
/// the reader skips it as unknown. A change to one method therefore needs the mirrored change in
/// the other.
/// </summary>
public sealed class DataBuilder : TypeModel
{
    /// <summary>
    /// Does no setup, because knownTypes is static and every Write and Read is static. Any two
    /// DataBuilder instances therefore behave the same.
    /// </summary>
    public DataBuilder()
    {
    }

    /// <summary>
    /// A type's position in this array is the integer key that Serialize and Deserialize switch on.
    /// For example, Data.LevelData is at index 9 and is handled by case 9 in both switches.
    /// Inserting, removing or reordering an entry shifts every later key, so both switches must be
    /// renumbered with it. Array.IndexOf gives -1 for a type that is not listed, and neither switch
    /// has a case for -1.
    /// </summary>
    private static readonly Type[] knownTypes = new Type[]{typeof(Data.Adventure), typeof(Data.BlockerMapData), typeof(Data.BlockerSpawnData), typeof(Data.CreateCondition), typeof(Data.EpisodePackage), typeof(Data.GameData), typeof(Data.Goal), typeof(Data.GroupData), typeof(Data.Item), typeof(Data.LevelData), typeof(Data.LimitCondition), typeof(Data.MapData), typeof(Data.ModeData), typeof(Data.Puzzle), typeof(Data.RegenProbability), typeof(Data.RNGoal), typeof(Data.RNItem), typeof(Data.Root), typeof(Data.StarTakeCondition), typeof(Data.TutorialMapData)};

    /// <summary>
    /// Writes an Adventure as int, message, bool and string fields numbered 1 to 7, plus the key
    /// string at field 100. A member at its default (0, false or null) produces no bytes at all, so
    /// a reader sees it as absent rather than as an explicit zero.
    /// </summary>
    private static void Write(Data.Adventure value, ProtoWriter writer)
    {
        // Accepts only the exact Adventure type. An instance of a subclass throws here instead of
        // being written with Adventure's layout. The check also means value must not be null,
        // because GetType is called on it before anything is written.
        if (value.GetType() != typeof(Data.Adventure))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.Adventure), value.GetType());
        }

        // stage is skipped when it is 0. When the field is missing, Read leaves stage as the
        // target already holds it: a new object keeps 0, and an object being merged into keeps its
        // old stage.
        int stage = value.stage;

        if (stage != default(int))
        {
            // Under the Variant wire type the int is written as a varint. In the standard protocol
            // buffer encoding, a negative int32 is sign-extended and takes ten bytes, while small
            // positive values take one or two.
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(stage, writer);
        }
        // Child objects follow the null rule: a null child is left out. A child that is present is
        // always written with its header, even when all of its own members are default. The reader
        // then still creates an instance for it instead of leaving the member null.
        Data.LimitCondition limitCondition = value.limitCondition;

        if (limitCondition != null)
        {
            // A child is written as a length-delimited (String wire type) sub-message.
            // StartSubItem opens a section that EndSubItem closes using the token it returned, so
            // each StartSubItem must be paired with exactly one EndSubItem, in that order.
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(limitCondition, writer);
            // Overload resolution on the static type Data.LimitCondition selects that type's Write
            // further down, not this method. Changing the declared type of the local would change
            // which writer runs.
            Write(limitCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.StarTakeCondition starTakeCondition = value.starTakeCondition;

        if (starTakeCondition != null)
        {
            // StarTakeCondition takes field 3 here but field 8 inside LevelData. A child's field
            // number belongs to the enclosing message, not to the child type.
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(starTakeCondition, writer);
            Write(starTakeCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.Goal goal = value.goal;

        if (goal != null)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(goal, writer);
            Write(goal, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.CreateCondition createCondition = value.createCondition;

        if (createCondition != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(createCondition, writer);
            Write(createCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        // Data.Item is the item type used by Adventure. LevelData holds a Data.RNItem under its
        // own item member, and each has its own Write and Read.
        Data.Item item = value.item;

        if (item != null)
        {
            ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        bool specialStage = value.specialStage;

        // Booleans follow the same rule as ints: only true is written. A false value and a missing
        // field read back the same way.
        if (specialStage)
        {
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(specialStage, writer);
        }
        string key = value.key;

        if (key != null)
        {
            // Field 100 holds the key string in fifteen of the twenty types, and it is written
            // only when the key is non-null. The number is far from the low field numbers, so
            // adding fields below it does not affect it.
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads an Adventure from the current message or sub-message. If value is passed in, the
    /// method fills that object; otherwise it creates a new one. Scalar fields overwrite, child
    /// messages merge into what the target already holds, and unknown field numbers are skipped.
    /// The method never returns null, because an input with no fields still produces a fresh
    /// instance at the end.
    /// </summary>
    private static Data.Adventure Read(Data.Adventure value, ProtoReader reader)
    {
        int field;

        // ReadFieldHeader returns the next field number, or 0 once the current sub-message or the
        // input is used up. This is the loop's only exit, so a child Read stops exactly at the end
        // of its own section.
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                // The instance is created when the first field arrives, not before the loop, so an
                // object supplied by the caller is kept and filled. NoteObject registers a new
                // instance with the reader before any of its contents are read, which also puts
                // the parent ahead of its children.
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // If field 1 appears more than once, each occurrence overwrites the previous one,
                // so the last value in the input wins.
                number = reader.ReadInt32();
                value.stage = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The current child is passed into the child's Read instead of null. A target that
                // already has a LimitCondition, or a second field 2 later in the same input,
                // therefore updates only the members present and keeps the rest.
                Data.LimitCondition existing = value.limitCondition;
                // StartSubItem reads the length prefix and limits the following Read to that
                // section. EndSubItem with the same token returns the reader to the enclosing
                // Adventure message, so the calls must stay in this order around the child Read.
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.LimitCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.LimitCondition result = loaded;

                // Child Reads never return null, so this test always passes. For a merged child it
                // stores the same instance back; for a new one it attaches the freshly created
                // object.
                if (result != null)
                {
                    value.limitCondition = result;
                }
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // StarTakeCondition merges the same way as LimitCondition. If field 3 appears
                // twice, oneStar from the first survives when the second carries only twoStar.
                Data.StarTakeCondition existing = value.starTakeCondition;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.StarTakeCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.StarTakeCondition result = loaded;

                if (result != null)
                {
                    value.starTakeCondition = result;
                }
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Goal follows the same pattern. A merged Goal keeps every colour count that the
                // incoming sub-message leaves out, because Goal's writer omits zero counts.
                Data.Goal existing = value.goal;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.Goal loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.Goal result = loaded;

                if (result != null)
                {
                    value.goal = result;
                }
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.CreateCondition existing = value.createCondition;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.CreateCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.CreateCondition result = loaded;

                if (result != null)
                {
                    value.createCondition = result;
                }
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Item is read into the existing Item, if any. Its boolean flags are only ever set
                // by fields that are present, so a true flag already on the target stays true
                // unless an explicit false arrives.
                Data.Item existing = value.item;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.Item loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.Item result = loaded;

                if (result != null)
                {
                    value.item = result;
                }
            }
            else if (field == 7)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Write emits only true. An explicit false therefore comes only from input
                // produced by some other writer, but when it does arrive it still overwrites a
                // true held by a target being merged into.
                bool flag = reader.ReadBoolean();
                value.specialStage = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // ReadString decodes the length-delimited UTF-8 bytes of field 100. The null check
                // means a null result would leave any existing key in place.
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                // An unknown field number still causes the instance to be created. SkipField then
                // discards the payload according to its wire type, so input with extra fields
                // still loads and its known fields are kept.
                if (value == null)
                {
                    Data.Adventure created = new Data.Adventure();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        // This point is reached only when no fields were read and no target was passed. An empty
        // sub-message still yields a fresh, registered instance instead of null, and the list and
        // member assignments in the callers rely on that.
        if (value == null)
        {
            Data.Adventure created = new Data.Adventure();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        // When value was non-null on entry, this is that same object. A caller that merges into
        // its own instance gets back the object it passed.
        return value;
    }

    /// <summary>
    /// Writes the int difficulty at field 1, then each non-null MapData of mapDatas as its own
    /// field-2 sub-message. This type has no key field.
    /// </summary>
    private static void Write(Data.BlockerMapData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.BlockerMapData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.BlockerMapData), value.GetType());
        }

        // A difficulty of 0 produces no bytes, so Read cannot tell 0 apart from a missing field.
        int difficulty = value.difficulty;

        if (difficulty != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(difficulty, writer);
        }
        // A null array writes nothing. An empty array also writes nothing, so after a round trip
        // both come back as a null mapDatas on a new object.
        Data.MapData[] mapDatas = value.mapDatas;

        if (mapDatas != null)
        {
            foreach (Data.MapData element in mapDatas)
            {
                // Null elements are dropped. An array {a, null, b} is written as two entries and
                // reads back with length 2, with a and b in their original order.
                if (element != null)
                {
                    // Every element gets its own field-2 header, and message arrays are never
                    // packed because packing in protocol buffers applies only to scalar values.
                    // Read's do-while collects consecutive headers of this number.
                    ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }

    /// <summary>
    /// Reads difficulty and appends MapData sub-messages to mapDatas. As in every Read here, the
    /// object is created on first need, unknown fields are skipped, and the result is never null.
    /// </summary>
    private static Data.BlockerMapData Read(Data.BlockerMapData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.BlockerMapData created = new Data.BlockerMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.difficulty = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.BlockerMapData created = new Data.BlockerMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // This is the repeated-message branch. The loop has already read the first field-2
                // header, so the do-while reads at least one element before it checks for more.
                Data.MapData[] existing = value.mapDatas;
                Data.MapData[] combined;
                System.Collections.Generic.List<Data.MapData> list = new System.Collections.Generic.List<Data.MapData>();
                // number holds the current field number so that TryReadFieldHeader consumes the
                // next header only when it is field 2 again. A header with any other number is
                // left in place, and the outer loop reads it next.
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.MapData> target = list;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    // Each element starts from null, so every entry is a new MapData. Elements are
                    // never merged into entries already present in mapDatas.
                    Data.MapData element = Read((Data.MapData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    // target is only another name for list. The element is added even when its
                    // sub-message was empty, because Read returns a fresh instance rather than
                    // null.
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.MapData[] source = existing;
                int length;

                // When the target has no array yet, the copy offset is 0 and the result holds only
                // the newly read elements.
                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                // New elements are appended after any existing ones. With 2 existing entries and 3
                // read, combined has 5 slots: the old entries take indexes 0 and 1, and the new
                // ones 2 to 4. A later separate run of field 2 extends the array again in the same
                // way.
                combined = new Data.MapData[length + list.Count];

                // The existing array is copied only when it is non-empty, so CopyTo is never
                // called on a null array.
                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                // number now holds the old length, not a field number, so the list is copied
                // starting right after the old entries.
                list.CopyTo(combined, number);

                if (combined != null)
                {
                    // The target receives a new array object. The previous array is not modified,
                    // so any other reference to it still sees the old contents.
                    value.mapDatas = combined;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.BlockerMapData created = new Data.BlockerMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Fields other than 1 and 2 are skipped here, including a key field 100, because
                // BlockerMapData defines none.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.BlockerMapData created = new Data.BlockerMapData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes twelve fields numbered 1 to 12 with no key field: eight ints, three single bools, and
    /// the repeated bool array isSpawnColumn at field 8. Each single scalar is omitted at its
    /// default.
    /// </summary>
    private static void Write(Data.BlockerSpawnData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.BlockerSpawnData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.BlockerSpawnData), value.GetType());
        }

        // blockNum and the other int members are dropped when they are 0. A reader filling a fresh
        // object sees 0 for each of them, whether it was written as 0 or never set.
        int blockNum = value.blockNum;

        if (blockNum != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(blockNum, writer);
        }
        int minAlive = value.minAlive;

        if (minAlive != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(minAlive, writer);
        }
        int maxAlive = value.maxAlive;

        if (maxAlive != default(int))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(maxAlive, writer);
        }
        int spawnInterval = value.spawnInterval;

        if (spawnInterval != default(int))
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(spawnInterval, writer);
        }
        int spawnCount = value.spawnCount;

        if (spawnCount != default(int))
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(spawnCount, writer);
        }
        int minLife = value.minLife;

        if (minLife != default(int))
        {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(minLife, writer);
        }
        int maxLife = value.maxLife;

        if (maxLife != default(int))
        {
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
            ProtoWriter.WriteInt32(maxLife, writer);
        }
        // isSpawnColumn is written unpacked, with one field-8 header per element.
        bool[] isSpawnColumn = value.isSpawnColumn;

        if (isSpawnColumn != null)
        {
            // Unlike the single bools, every element is written here, false included. A column
            // pattern such as {true, false, true} keeps its length and positions through a round
            // trip.
            foreach (bool element in isSpawnColumn)
            {
                ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
                ProtoWriter.WriteBoolean(element, writer);
            }
        }
        bool allowMultiColor = value.allowMultiColor;

        if (allowMultiColor)
        {
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(allowMultiColor, writer);
        }
        bool limitIsGoal = value.limitIsGoal;

        if (limitIsGoal)
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(limitIsGoal, writer);
        }
        // spawnLimit uses field 11, after the bools at 9 and 10. Read matches on the number, not
        // on where the write appears in this method.
        int spawnLimit = value.spawnLimit;

        if (spawnLimit != default(int))
        {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
            ProtoWriter.WriteInt32(spawnLimit, writer);
        }
        bool isUseAllRow = value.isUseAllRow;

        if (isUseAllRow)
        {
            ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isUseAllRow, writer);
        }
    }

    /// <summary>
    /// Reads BlockerSpawnData: ints and bools overwrite, isSpawnColumn appends, and unknown numbers
    /// are skipped. An empty input still returns a new instance.
    /// </summary>
    private static Data.BlockerSpawnData Read(Data.BlockerSpawnData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.blockNum = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.minAlive = number;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.maxAlive = number;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.spawnInterval = number;
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.spawnCount = number;
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.minLife = number;
            }
            else if (field == 7)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.maxLife = number;
            }
            else if (field == 8)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // isSpawnColumn uses the same append-to-existing logic as the message arrays. The
                // element values, however, come from one of two encodings, chosen by wire type.
                bool[] existing = value.isSpawnColumn;
                bool[] combined;
                System.Collections.Generic.List<bool> list = new System.Collections.Generic.List<bool>();

                // Both encodings of a repeated scalar are accepted. One is separate Variant
                // entries, each with its own header; the other is a single length-delimited packed
                // block. Write always produces the first form, but packed input reads correctly
                // too.
                if (reader.WireType != WireType.String)
                {
                    // Unpacked form: the value under the header already consumed is read first,
                    // then reading continues while the next header is field 8 again.
                    number = reader.FieldNumber;
                    do
                    {
                        list.Add(reader.ReadBoolean());
                    }
                    while (reader.TryReadFieldHeader(number));
                }
                else
                {
                    // Packed form: HasSubValue returns true while bytes remain inside the block,
                    // and each pass reads one varint bool. A block of three bytes therefore yields
                    // three elements.
                    SubItemToken token = ProtoReader.StartSubItem(reader);

                    while (ProtoReader.HasSubValue(WireType.Variant, reader))
                    {
                        list.Add(reader.ReadBoolean());
                    }
                    // Closing the packed block returns the reader to the enclosing
                    // BlockerSpawnData message before the append below.
                    ProtoReader.EndSubItem(token, reader);
                }
                bool[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                // Existing {true, false} plus three values read gives a five-element array: the
                // old pair at indexes 0 and 1, and the new values at 2 to 4.
                combined = new bool[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    // isSpawnColumn is replaced by the longer array. The old array object is left
                    // untouched.
                    value.isSpawnColumn = combined;
                }
            }
            else if (field == 9)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.allowMultiColor = flag;
            }
            else if (field == 10)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.limitIsGoal = flag;
            }
            else if (field == 11)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.spawnLimit = number;
            }
            else if (field == 12)
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isUseAllRow = flag;
            }
            else
            {
                if (value == null)
                {
                    Data.BlockerSpawnData created = new Data.BlockerSpawnData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Numbers outside 1 to 12 are skipped, so even a field 100 in the input is ignored
                // for this type.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.BlockerSpawnData created = new Data.BlockerSpawnData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes color at field 1, touch at field 2 and key at field 100. This is the child that
    /// Adventure (field 5), LevelData (field 9) and Puzzle (field 4) write through this same
    /// method.
    /// </summary>
    private static void Write(Data.CreateCondition value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.CreateCondition))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.CreateCondition), value.GetType());
        }

        // A zero color is not written. A merge therefore cannot reset a non-zero color to 0 from
        // input produced by this writer.
        int color = value.color;

        if (color != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(color, writer);
        }
        int touch = value.touch;

        if (touch != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(touch, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads a CreateCondition, merging into value when one is given. Because parents pass their
    /// current child in, the incoming color and touch overwrite, and any member missing from the
    /// input is kept.
    /// </summary>
    private static Data.CreateCondition Read(Data.CreateCondition value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.CreateCondition created = new Data.CreateCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.color = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.CreateCondition created = new Data.CreateCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.touch = number;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.CreateCondition created = new Data.CreateCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The key read at field 100 replaces any earlier key, so the last one in the input
                // wins.
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.CreateCondition created = new Data.CreateCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Fields other than 1, 2 and 100 are skipped according to their wire type.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.CreateCondition created = new Data.CreateCondition();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes an EpisodePackage with field numbers 1 to 12, then 19 to 24, 99 and 100. Numbers in
    /// the gaps (13 to 18 and 25 to 98) are never written, and Read routes them to SkipField.
    /// </summary>
    private static void Write(Data.EpisodePackage value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.EpisodePackage))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.EpisodePackage), value.GetType());
        }

        // num, name and display use fields 1 to 3, as GroupData does. They never get confused,
        // because Root stores episode packages at field 3 and groups at field 4, and that
        // enclosing number selects the reader.
        int num = value.num;

        if (num != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(num, writer);
        }
        string name = value.name;

        if (name != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(name, writer);
        }
        string display = value.display;

        if (display != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            ProtoWriter.WriteString(display, writer);
        }
        bool isLocked = value.isLocked;

        if (isLocked)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isLocked, writer);
        }
        int episodeNumForUnlock = value.episodeNumForUnlock;

        if (episodeNumForUnlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(episodeNumForUnlock, writer);
        }
        int clearStageForUnlock = value.clearStageForUnlock;

        if (clearStageForUnlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(clearStageForUnlock, writer);
        }
        // iap is a string at field 7, written only when non-null.
        string iap = value.iap;

        if (iap != null)
        {
            ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
            ProtoWriter.WriteString(iap, writer);
        }
        int itemLevel = value.itemLevel;

        if (itemLevel != default(int))
        {
            ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
            ProtoWriter.WriteInt32(itemLevel, writer);
        }
        bool isRegeneration = value.isRegeneration;

        if (isRegeneration)
        {
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isRegeneration, writer);
        }
        bool isScoreGame = value.isScoreGame;

        if (isScoreGame)
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isScoreGame, writer);
        }
        bool isClearBlockerGame = value.isClearBlockerGame;

        if (isClearBlockerGame)
        {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isClearBlockerGame, writer);
        }
        bool isClearLayeredBlockGame = value.isClearLayeredBlockGame;

        if (isClearLayeredBlockGame)
        {
            ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isClearLayeredBlockGame, writer);
        }
        // isGenerateBomb jumps to field 19. Read has a matching branch, and any number from 13 to
        // 18 in the input falls to SkipField.
        bool isGenerateBomb = value.isGenerateBomb;

        if (isGenerateBomb)
        {
            ProtoWriter.WriteFieldHeader(19, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isGenerateBomb, writer);
        }
        // tutorialMapData is a single nested message at field 20. Read merges it into an existing
        // TutorialMapData, whose byte arrays then append.
        Data.TutorialMapData tutorialMapData = value.tutorialMapData;

        if (tutorialMapData != null)
        {
            ProtoWriter.WriteFieldHeader(20, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(tutorialMapData, writer);
            Write(tutorialMapData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        // blockerMapData, layerMapData and blockerLifeMapData share one element type and one
        // writer. Only the field number (21, 22 or 23) tells Read which array an element belongs
        // to, so swapping numbers here would swap the arrays on read.
        Data.BlockerMapData[] blockerMapData = value.blockerMapData;

        if (blockerMapData != null)
        {
            foreach (Data.BlockerMapData element in blockerMapData)
            {
                // A null element in any of the three arrays is dropped, so the arrays read back
                // shorter by the number of nulls.
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(21, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        Data.BlockerMapData[] layerMapData = value.layerMapData;

        if (layerMapData != null)
        {
            foreach (Data.BlockerMapData element in layerMapData)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(22, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        Data.BlockerMapData[] blockerLifeMapData = value.blockerLifeMapData;

        if (blockerLifeMapData != null)
        {
            foreach (Data.BlockerMapData element in blockerLifeMapData)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(23, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        // description is a string at field 24, after the map arrays.
        string description = value.description;

        if (description != null)
        {
            ProtoWriter.WriteFieldHeader(24, WireType.String, writer);
            ProtoWriter.WriteString(description, writer);
        }
        // isHidden sits at field 99, just below the key at 100. It is written only when true.
        bool isHidden = value.isHidden;

        if (isHidden)
        {
            ProtoWriter.WriteFieldHeader(99, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isHidden, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads an EpisodePackage. Scalars and strings overwrite, tutorialMapData merges, and the
    /// three BlockerMapData arrays each grow by appending. The result is never null.
    /// </summary>
    private static Data.EpisodePackage Read(Data.EpisodePackage value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.num = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.name = text;
                }
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.display = text;
                }
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isLocked = flag;
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.episodeNumForUnlock = number;
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.clearStageForUnlock = number;
            }
            else if (field == 7)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.iap = text;
                }
            }
            else if (field == 8)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.itemLevel = number;
            }
            else if (field == 9)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isRegeneration = flag;
            }
            else if (field == 10)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isScoreGame = flag;
            }
            else if (field == 11)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isClearBlockerGame = flag;
            }
            else if (field == 12)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isClearLayeredBlockGame = flag;
            }
            else if (field == 19)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isGenerateBomb = flag;
            }
            else if (field == 20)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The existing tutorialMapData is passed in, so two field-20 entries, or a target
                // that already holds one, merge. Merged map bytes concatenate rather than replace.
                Data.TutorialMapData existing = value.tutorialMapData;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.TutorialMapData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.TutorialMapData result = loaded;

                if (result != null)
                {
                    value.tutorialMapData = result;
                }
            }
            else if (field == 21)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Field 21 fills blockerMapData. Each element is read from null and appended after
                // the existing entries.
                Data.BlockerMapData[] existing = value.blockerMapData;
                Data.BlockerMapData[] combined;
                System.Collections.Generic.List<Data.BlockerMapData> list = new System.Collections.Generic.List<Data.BlockerMapData>();
                // This is field 21. A following field-22 header stops this run and is handled by
                // the next branch on the outer loop.
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.BlockerMapData> target = list;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    Data.BlockerMapData element = Read((Data.BlockerMapData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.BlockerMapData[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                // For example, existing length 1 and two elements read give three slots, with the
                // new elements at indexes 1 and 2.
                combined = new Data.BlockerMapData[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.blockerMapData = combined;
                }
            }
            else if (field == 22)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // layerMapData, field 22, uses the same append sequence as blockerMapData, with
                // its own list and target member.
                Data.BlockerMapData[] existing = value.layerMapData;
                Data.BlockerMapData[] combined;
                System.Collections.Generic.List<Data.BlockerMapData> list = new System.Collections.Generic.List<Data.BlockerMapData>();
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.BlockerMapData> target = list;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    Data.BlockerMapData element = Read((Data.BlockerMapData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.BlockerMapData[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.BlockerMapData[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.layerMapData = combined;
                }
            }
            else if (field == 23)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // blockerLifeMapData, field 23, follows the same append sequence as fields 21 and
                // 22.
                Data.BlockerMapData[] existing = value.blockerLifeMapData;
                Data.BlockerMapData[] combined;
                System.Collections.Generic.List<Data.BlockerMapData> list = new System.Collections.Generic.List<Data.BlockerMapData>();
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.BlockerMapData> target = list;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    Data.BlockerMapData element = Read((Data.BlockerMapData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.BlockerMapData[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.BlockerMapData[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.blockerLifeMapData = combined;
                }
            }
            else if (field == 24)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.description = text;
                }
            }
            else if (field == 99)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isHidden = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.EpisodePackage created = new Data.EpisodePackage();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // This is reached by any field number not listed above, such as 13 to 18 or 25 to
                // 98. The payload is discarded, but the instance is still created.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.EpisodePackage created = new Data.EpisodePackage();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes GameData as two repeated int arrays at fields 1 and 2, then the key at field 100.
    /// </summary>
    private static void Write(Data.GameData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.GameData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.GameData), value.GetType());
        }

        // Array elements are written even when 0. generatorParam {0, 5} therefore keeps both
        // entries, unlike a single int member, which would drop a 0.
        int[] generatorParam = value.generatorParam;

        if (generatorParam != null)
        {
            // Unpacked: each element carries its own field-1 header. Read accepts this form and
            // the packed form.
            foreach (int element in generatorParam)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
                ProtoWriter.WriteInt32(element, writer);
            }
        }
        int[] newbiePack = value.newbiePack;

        if (newbiePack != null)
        {
            foreach (int element in newbiePack)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
                ProtoWriter.WriteInt32(element, writer);
            }
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads GameData. generatorParam and newbiePack append to whatever arrays the target already
    /// holds, and key overwrites.
    /// </summary>
    private static Data.GameData Read(Data.GameData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            // These locals are shared by the field-1 and field-2 branches. Each branch assigns
            // them before use, so no value carries from one field to the next.
            int[] existing;
            int[] combined;
            System.Collections.Generic.List<int> list;
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.GameData created = new Data.GameData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                existing = value.generatorParam;
                list = new System.Collections.Generic.List<int>();

                // Unpacked entries arrive as Variant values with repeated headers, and a packed
                // block arrives as String. This check picks the matching loop.
                if (reader.WireType != WireType.String)
                {
                    number = reader.FieldNumber;
                    do
                    {
                        list.Add(reader.ReadInt32());
                    }
                    while (reader.TryReadFieldHeader(number));
                }
                else
                {
                    SubItemToken token = ProtoReader.StartSubItem(reader);

                    // Inside a packed block, ints are read until the block's bytes run out. A
                    // block holding the varints for 3, 0 and 7 yields three elements.
                    while (ProtoReader.HasSubValue(WireType.Variant, reader))
                    {
                        list.Add(reader.ReadInt32());
                    }
                    ProtoReader.EndSubItem(token, reader);
                }
                int[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                // Existing {1, 2} and read {3} give {1, 2, 3}. A second separate run of field 1
                // later in the same message extends the array again.
                combined = new int[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.generatorParam = combined;
                }
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.GameData created = new Data.GameData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // newbiePack uses the same two-encoding read and the same append as
                // generatorParam, under field 2.
                existing = value.newbiePack;
                list = new System.Collections.Generic.List<int>();

                if (reader.WireType != WireType.String)
                {
                    number = reader.FieldNumber;
                    do
                    {
                        list.Add(reader.ReadInt32());
                    }
                    while (reader.TryReadFieldHeader(number));
                }
                else
                {
                    SubItemToken token = ProtoReader.StartSubItem(reader);

                    while (ProtoReader.HasSubValue(WireType.Variant, reader))
                    {
                        list.Add(reader.ReadInt32());
                    }
                    ProtoReader.EndSubItem(token, reader);
                }
                int[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new int[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.newbiePack = combined;
                }
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.GameData created = new Data.GameData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.GameData created = new Data.GameData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.GameData created = new Data.GameData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes a Goal as eleven ints at fields 1 to 11, plus the key at field 100. Each int is
    /// omitted when 0.
    /// </summary>
    private static void Write(Data.Goal value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.Goal))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.Goal), value.GetType());
        }

        int redBlock = value.redBlock;

        if (redBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(redBlock, writer);
        }
        int yellowBlock = value.yellowBlock;

        if (yellowBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(yellowBlock, writer);
        }
        int greenBlock = value.greenBlock;

        if (greenBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(greenBlock, writer);
        }
        int blueBlock = value.blueBlock;

        if (blueBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(blueBlock, writer);
        }
        int purpleBlock = value.purpleBlock;

        if (purpleBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(purpleBlock, writer);
        }
        // Fields 6 to 10 hold the accumulation counts in the same colour order as fields 1 to 5:
        // red, yellow, green, blue, purple.
        int accumulationRedBlock = value.accumulationRedBlock;

        if (accumulationRedBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(accumulationRedBlock, writer);
        }
        int accumulationYellowBlock = value.accumulationYellowBlock;

        if (accumulationYellowBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
            ProtoWriter.WriteInt32(accumulationYellowBlock, writer);
        }
        int accumulationGreenBlock = value.accumulationGreenBlock;

        if (accumulationGreenBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
            ProtoWriter.WriteInt32(accumulationGreenBlock, writer);
        }
        int accumulationBlueBlock = value.accumulationBlueBlock;

        if (accumulationBlueBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
            ProtoWriter.WriteInt32(accumulationBlueBlock, writer);
        }
        int accumulationPurpleBlock = value.accumulationPurpleBlock;

        if (accumulationPurpleBlock != default(int))
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteInt32(accumulationPurpleBlock, writer);
        }
        // targetScore is field 11. A 0 is not written, so a merged Goal keeps its previous
        // targetScore unless a non-zero value arrives.
        int targetScore = value.targetScore;

        if (targetScore != default(int))
        {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
            ProtoWriter.WriteInt32(targetScore, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads a Goal. Each of the eleven ints overwrites its member when present, key overwrites
    /// when non-null, and other numbers are skipped.
    /// </summary>
    private static Data.Goal Read(Data.Goal value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.redBlock = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.yellowBlock = number;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.greenBlock = number;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.blueBlock = number;
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.purpleBlock = number;
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.accumulationRedBlock = number;
            }
            else if (field == 7)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.accumulationYellowBlock = number;
            }
            else if (field == 8)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.accumulationGreenBlock = number;
            }
            else if (field == 9)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.accumulationBlueBlock = number;
            }
            else if (field == 10)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.accumulationPurpleBlock = number;
            }
            else if (field == 11)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.targetScore = number;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.Goal created = new Data.Goal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Numbers other than 1 to 11 and 100 are skipped, while the Goal instance is still
                // created.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.Goal created = new Data.Goal();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes GroupData: num, name and display at fields 1 to 3, the int array episodeIndex at
    /// field 4, and the key at field 100.
    /// </summary>
    private static void Write(Data.GroupData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.GroupData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.GroupData), value.GetType());
        }

        int num = value.num;

        if (num != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(num, writer);
        }
        string name = value.name;

        if (name != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(name, writer);
        }
        string display = value.display;

        if (display != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            ProtoWriter.WriteString(display, writer);
        }
        // episodeIndex is written one element per field-4 header, with zeros kept, so the order
        // and count of indexes are preserved.
        int[] episodeIndex = value.episodeIndex;

        if (episodeIndex != null)
        {
            foreach (int element in episodeIndex)
            {
                ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
                ProtoWriter.WriteInt32(element, writer);
            }
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads GroupData. episodeIndex appends to the existing array, and every other member
    /// overwrites when present.
    /// </summary>
    private static Data.GroupData Read(Data.GroupData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.GroupData created = new Data.GroupData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.num = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.GroupData created = new Data.GroupData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.name = text;
                }
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.GroupData created = new Data.GroupData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.display = text;
                }
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.GroupData created = new Data.GroupData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Same two-encoding read as the GameData arrays. Packed and unpacked field-4 data
                // both end up appended to episodeIndex.
                int[] existing = value.episodeIndex;
                int[] combined;
                System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();

                if (reader.WireType != WireType.String)
                {
                    number = reader.FieldNumber;
                    do
                    {
                        list.Add(reader.ReadInt32());
                    }
                    while (reader.TryReadFieldHeader(number));
                }
                else
                {
                    SubItemToken token = ProtoReader.StartSubItem(reader);

                    while (ProtoReader.HasSubValue(WireType.Variant, reader))
                    {
                        list.Add(reader.ReadInt32());
                    }
                    ProtoReader.EndSubItem(token, reader);
                }
                int[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                // Existing {4} plus read {5, 6} gives {4, 5, 6}. The copy offset equals the old
                // length, 1.
                combined = new int[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.episodeIndex = combined;
                }
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.GroupData created = new Data.GroupData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.GroupData created = new Data.GroupData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.GroupData created = new Data.GroupData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes the four Item flags at fields 1 to 4, each only when true, then the key at field 100.
    /// </summary>
    private static void Write(Data.Item value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.Item))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.Item), value.GetType());
        }

        bool isTimePlus = value.isTimePlus;

        if (isTimePlus)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isTimePlus, writer);
        }
        bool isTouchPlus = value.isTouchPlus;

        if (isTouchPlus)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isTouchPlus, writer);
        }
        bool isPaint = value.isPaint;

        if (isPaint)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isPaint, writer);
        }
        bool isSnowMan = value.isSnowMan;

        if (isSnowMan)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isSnowMan, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads Item flags. Each present field sets its member, and absent ones leave the target
    /// unchanged.
    /// </summary>
    private static Data.Item Read(Data.Item value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            // flag is reused by the four boolean branches. Each branch assigns it before storing,
            // so nothing carries between fields.
            bool flag;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.Item created = new Data.Item();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isTimePlus = flag;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.Item created = new Data.Item();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isTouchPlus = flag;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.Item created = new Data.Item();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isPaint = flag;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.Item created = new Data.Item();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isSnowMan = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.Item created = new Data.Item();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.Item created = new Data.Item();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Other field numbers are skipped, so Item ignores data that only RNItem would
                // understand, such as fields numbered 5.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.Item created = new Data.Item();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes LevelData: the stage, an RNItem, several single child messages, two RegenProbability
    /// children, five MapData children and two arrays. Fields are numbered 1 to 18, and the key is
    /// at 100.
    /// </summary>
    private static void Write(Data.LevelData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.LevelData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.LevelData), value.GetType());
        }

        int stage = value.stage;

        if (stage != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(stage, writer);
        }
        // item here is Data.RNItem, written through the RNItem overload at field 2.
        Data.RNItem item = value.item;

        if (item != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        bool isRegeneration = value.isRegeneration;

        if (isRegeneration)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isRegeneration, writer);
        }
        // goal is an RNGoal array. Each non-null element becomes its own field-4 sub-message, and
        // nulls are dropped.
        Data.RNGoal[] goal = value.goal;

        if (goal != null)
        {
            foreach (Data.RNGoal element in goal)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        Data.LimitCondition limitCondition = value.limitCondition;

        if (limitCondition != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(limitCondition, writer);
            Write(limitCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        // easyRegenProbability and normalRegenProbability share one writer. Only their field
        // numbers, 6 and 7, tell them apart on read.
        Data.RegenProbability easyRegenProbability = value.easyRegenProbability;

        if (easyRegenProbability != null)
        {
            ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(easyRegenProbability, writer);
            Write(easyRegenProbability, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.RegenProbability normalRegenProbability = value.normalRegenProbability;

        if (normalRegenProbability != null)
        {
            ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(normalRegenProbability, writer);
            Write(normalRegenProbability, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.StarTakeCondition starTakeCondition = value.starTakeCondition;

        if (starTakeCondition != null)
        {
            ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(starTakeCondition, writer);
            Write(starTakeCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.CreateCondition createCondition = value.createCondition;

        if (createCondition != null)
        {
            ProtoWriter.WriteFieldHeader(9, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(createCondition, writer);
            Write(createCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        bool isSpecialStage = value.isSpecialStage;

        if (isSpecialStage)
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isSpecialStage, writer);
        }
        // blocker, layer and blockerLife are single MapData children at fields 11 to 13.
        // inTelePorterMap and outTelePorterMap use the same writer at fields 17 and 18.
        Data.MapData blocker = value.blocker;

        if (blocker != null)
        {
            ProtoWriter.WriteFieldHeader(11, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(blocker, writer);
            Write(blocker, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.MapData layer = value.layer;

        if (layer != null)
        {
            ProtoWriter.WriteFieldHeader(12, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(layer, writer);
            Write(layer, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.MapData blockerLife = value.blockerLife;

        if (blockerLife != null)
        {
            ProtoWriter.WriteFieldHeader(13, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(blockerLife, writer);
            Write(blockerLife, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        // blockerSpawnDataArray writes each non-null BlockerSpawnData as a field-14 sub-message.
        // This is the only place in the model where BlockerSpawnData is written.
        Data.BlockerSpawnData[] blockerSpawnDataArray = value.blockerSpawnDataArray;

        if (blockerSpawnDataArray != null)
        {
            foreach (Data.BlockerSpawnData element in blockerSpawnDataArray)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(14, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        bool isSimpleShiningCube = value.isSimpleShiningCube;

        if (isSimpleShiningCube)
        {
            ProtoWriter.WriteFieldHeader(15, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isSimpleShiningCube, writer);
        }
        // simpleShiningCubeColorList is a repeated int at field 16. Every element is written,
        // including zeros.
        int[] simpleShiningCubeColorList = value.simpleShiningCubeColorList;

        if (simpleShiningCubeColorList != null)
        {
            foreach (int element in simpleShiningCubeColorList)
            {
                ProtoWriter.WriteFieldHeader(16, WireType.Variant, writer);
                ProtoWriter.WriteInt32(element, writer);
            }
        }
        Data.MapData inTelePorterMap = value.inTelePorterMap;

        if (inTelePorterMap != null)
        {
            ProtoWriter.WriteFieldHeader(17, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(inTelePorterMap, writer);
            Write(inTelePorterMap, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.MapData outTelePorterMap = value.outTelePorterMap;

        if (outTelePorterMap != null)
        {
            ProtoWriter.WriteFieldHeader(18, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(outTelePorterMap, writer);
            Write(outTelePorterMap, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads LevelData. Scalars overwrite, single children merge, and the goal,
    /// blockerSpawnDataArray and simpleShiningCubeColorList arrays append. The result is never
    /// null.
    /// </summary>
    private static Data.LevelData Read(Data.LevelData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.stage = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The existing RNItem is merged into, so a flag set earlier survives unless the
                // incoming sub-message carries an explicit false.
                Data.RNItem existing = value.item;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.RNItem loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.RNItem result = loaded;

                if (result != null)
                {
                    value.item = result;
                }
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isRegeneration = flag;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // goal elements are read from null and appended. Existing RNGoal entries are kept
                // ahead of the new ones.
                Data.RNGoal[] existing = value.goal;
                Data.RNGoal[] combined;
                System.Collections.Generic.List<Data.RNGoal> list = new System.Collections.Generic.List<Data.RNGoal>();
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.RNGoal> target = list;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    Data.RNGoal element = Read((Data.RNGoal)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.RNGoal[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.RNGoal[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.goal = combined;
                }
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.LimitCondition existing = value.limitCondition;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.LimitCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.LimitCondition result = loaded;

                if (result != null)
                {
                    value.limitCondition = result;
                }
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Fields 6 and 7 share the RegenProbability reader. The branch alone decides
                // whether the result goes to easyRegenProbability or normalRegenProbability.
                Data.RegenProbability existing = value.easyRegenProbability;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.RegenProbability loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.RegenProbability result = loaded;

                if (result != null)
                {
                    value.easyRegenProbability = result;
                }
            }
            else if (field == 7)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.RegenProbability existing = value.normalRegenProbability;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.RegenProbability loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.RegenProbability result = loaded;

                if (result != null)
                {
                    value.normalRegenProbability = result;
                }
            }
            else if (field == 8)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.StarTakeCondition existing = value.starTakeCondition;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.StarTakeCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.StarTakeCondition result = loaded;

                if (result != null)
                {
                    value.starTakeCondition = result;
                }
            }
            else if (field == 9)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.CreateCondition existing = value.createCondition;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.CreateCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.CreateCondition result = loaded;

                if (result != null)
                {
                    value.createCondition = result;
                }
            }
            else if (field == 10)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isSpecialStage = flag;
            }
            else if (field == 11)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The MapData children at 11 to 13, 17 and 18 all merge into any existing MapData.
                // Its mapData bytes then concatenate, as the MapData reader shows.
                Data.MapData existing = value.blocker;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.MapData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.MapData result = loaded;

                if (result != null)
                {
                    value.blocker = result;
                }
            }
            else if (field == 12)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.MapData existing = value.layer;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.MapData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.MapData result = loaded;

                if (result != null)
                {
                    value.layer = result;
                }
            }
            else if (field == 13)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.MapData existing = value.blockerLife;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.MapData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.MapData result = loaded;

                if (result != null)
                {
                    value.blockerLife = result;
                }
            }
            else if (field == 14)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Each BlockerSpawnData element is read from null and appended. Its own
                // isSpawnColumn array starts empty for every element.
                Data.BlockerSpawnData[] existing = value.blockerSpawnDataArray;
                Data.BlockerSpawnData[] combined;
                System.Collections.Generic.List<Data.BlockerSpawnData> list = new System.Collections.Generic.List<Data.BlockerSpawnData>();
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.BlockerSpawnData> target = list;
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    Data.BlockerSpawnData element = Read((Data.BlockerSpawnData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.BlockerSpawnData[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.BlockerSpawnData[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.blockerSpawnDataArray = combined;
                }
            }
            else if (field == 15)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isSimpleShiningCube = flag;
            }
            else if (field == 16)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Same packed-or-unpacked int read as the other int arrays, appended to
                // simpleShiningCubeColorList.
                int[] existing = value.simpleShiningCubeColorList;
                int[] combined;
                System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();

                if (reader.WireType != WireType.String)
                {
                    number = reader.FieldNumber;
                    do
                    {
                        list.Add(reader.ReadInt32());
                    }
                    while (reader.TryReadFieldHeader(number));
                }
                else
                {
                    SubItemToken token = ProtoReader.StartSubItem(reader);

                    while (ProtoReader.HasSubValue(WireType.Variant, reader))
                    {
                        list.Add(reader.ReadInt32());
                    }
                    ProtoReader.EndSubItem(token, reader);
                }
                int[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new int[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.simpleShiningCubeColorList = combined;
                }
            }
            else if (field == 17)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.MapData existing = value.inTelePorterMap;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.MapData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.MapData result = loaded;

                if (result != null)
                {
                    value.inTelePorterMap = result;
                }
            }
            else if (field == 18)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.MapData existing = value.outTelePorterMap;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.MapData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.MapData result = loaded;

                if (result != null)
                {
                    value.outTelePorterMap = result;
                }
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.LevelData created = new Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Numbers outside 1 to 18 and 100 are skipped.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.LevelData created = new Data.LevelData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes touchLimit at field 1, timeLimit at field 2 and the key at field 100. Adventure
    /// stores this under field 2, and LevelData under field 5.
    /// </summary>
    private static void Write(Data.LimitCondition value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.LimitCondition))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.LimitCondition), value.GetType());
        }

        int touchLimit = value.touchLimit;

        if (touchLimit != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(touchLimit, writer);
        }
        int timeLimit = value.timeLimit;

        if (timeLimit != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(timeLimit, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads LimitCondition. Each present field overwrites, so a merge keeps a limit that the input
    /// leaves at default.
    /// </summary>
    private static Data.LimitCondition Read(Data.LimitCondition value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.LimitCondition created = new Data.LimitCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.touchLimit = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.LimitCondition created = new Data.LimitCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.timeLimit = number;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.LimitCondition created = new Data.LimitCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.LimitCondition created = new Data.LimitCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.LimitCondition created = new Data.LimitCondition();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes blockerCount at field 1 and the raw mapData bytes at field 2, with no key field. A
    /// non-null empty array is still written, as a zero-length field, while null is left out.
    /// </summary>
    private static void Write(Data.MapData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.MapData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.MapData), value.GetType());
        }

        int blockerCount = value.blockerCount;

        if (blockerCount != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(blockerCount, writer);
        }
        byte[] mapData = value.mapData;

        if (mapData != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            // WriteBytes writes the length followed by the bytes unchanged. The contents are not
            // inspected.
            ProtoWriter.WriteBytes(mapData, writer);
        }
    }

    /// <summary>
    /// Reads MapData. blockerCount overwrites, and mapData accumulates bytes from every field-2
    /// occurrence.
    /// </summary>
    private static Data.MapData Read(Data.MapData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field == 1)
            {
                if (value == null)
                {
                    Data.MapData created = new Data.MapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int number = reader.ReadInt32();
                value.blockerCount = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.MapData created = new Data.MapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // AppendBytes adds the field's bytes to the end of the current array instead of
                // replacing it. If the target already holds 4 bytes and the field carries 6,
                // mapData ends up 10 bytes long. Merging into an existing MapData therefore
                // concatenates maps.
                byte[] bytes = ProtoReader.AppendBytes(value.mapData, reader);

                if (bytes != null)
                {
                    value.mapData = bytes;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.MapData created = new Data.MapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.MapData created = new Data.MapData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes ModeData: the Adventure array at field 1, the Puzzle array at field 2, and the key at
    /// field 100. Each non-null element is written as its own sub-message.
    /// </summary>
    private static void Write(Data.ModeData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.ModeData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.ModeData), value.GetType());
        }
        // All adventure elements are written before any puzzle element, but Read does not depend
        // on that order. Each run of headers is appended to its own array.
        Data.Adventure[] adventure = value.adventure;

        if (adventure != null)
        {
            foreach (Data.Adventure element in adventure)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        Data.Puzzle[] puzzle = value.puzzle;

        if (puzzle != null)
        {
            foreach (Data.Puzzle element in puzzle)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads ModeData. Adventure and Puzzle elements are appended to their arrays, the key
    /// overwrites, and other numbers are skipped.
    /// </summary>
    private static Data.ModeData Read(Data.ModeData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            // These locals belong to the field-1 branch, and token is shared with the field-2
            // branch. Each branch assigns what it uses before reading.
            Data.Adventure[] existing;
            Data.Adventure[] combined;
            System.Collections.Generic.List<Data.Adventure> list;
            int number;
            SubItemToken token;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.ModeData created = new Data.ModeData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                existing = value.adventure;
                list = new System.Collections.Generic.List<Data.Adventure>();
                // TryReadFieldHeader then continues only while further headers are field 1, so a
                // field-2 header ends this run.
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.Adventure> target = list;
                    token = ProtoReader.StartSubItem(reader);
                    Data.Adventure element = Read((Data.Adventure)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.Adventure[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.Adventure[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.adventure = combined;
                }
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.ModeData created = new Data.ModeData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The puzzle branch keeps its own locals, because the shared ones are typed for
                // Adventure. The append follows the same sequence.
                Data.Puzzle[] existingPuzzles = value.puzzle;
                Data.Puzzle[] combinedPuzzles;
                System.Collections.Generic.List<Data.Puzzle> puzzleList = new System.Collections.Generic.List<Data.Puzzle>();
                number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.Puzzle> target = puzzleList;
                    token = ProtoReader.StartSubItem(reader);
                    Data.Puzzle element = Read((Data.Puzzle)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.Puzzle[] source = existingPuzzles;
                int length;

                if (existingPuzzles == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combinedPuzzles = new Data.Puzzle[length + puzzleList.Count];

                if (number != 0)
                {
                    existingPuzzles.CopyTo(combinedPuzzles, 0);
                }

                puzzleList.CopyTo(combinedPuzzles, number);

                if (combinedPuzzles != null)
                {
                    // puzzle receives a new array with existing puzzles first, then those read in
                    // this run.
                    value.puzzle = combinedPuzzles;
                }
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.ModeData created = new Data.ModeData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.ModeData created = new Data.ModeData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.ModeData created = new Data.ModeData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes a Puzzle: stage (1), mapGenerated (2), raw mapData bytes (3), the CreateCondition
    /// child (4), specialStage (5), and the key (100).
    /// </summary>
    private static void Write(Data.Puzzle value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.Puzzle))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.Puzzle), value.GetType());
        }

        int stage = value.stage;

        if (stage != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(stage, writer);
        }
        bool mapGenerated = value.mapGenerated;

        if (mapGenerated)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(mapGenerated, writer);
        }
        // mapData is written as raw bytes whenever non-null, including when empty.
        byte[] mapData = value.mapData;

        if (mapData != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            ProtoWriter.WriteBytes(mapData, writer);
        }
        Data.CreateCondition createCondition = value.createCondition;

        if (createCondition != null)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(createCondition, writer);
            Write(createCondition, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        bool specialStage = value.specialStage;

        if (specialStage)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(specialStage, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads a Puzzle. mapData bytes append, createCondition merges, and other members overwrite.
    /// </summary>
    private static Data.Puzzle Read(Data.Puzzle value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.stage = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.mapGenerated = flag;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // As in MapData, bytes are appended to the existing mapData. Two field-3 entries
                // or a merged target therefore give their concatenation.
                byte[] bytes = ProtoReader.AppendBytes(value.mapData, reader);

                if (bytes != null)
                {
                    value.mapData = bytes;
                }
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // createCondition is passed in for merging. Only the members present in the
                // sub-message change.
                Data.CreateCondition existing = value.createCondition;
                SubItemToken token = ProtoReader.StartSubItem(reader);
                Data.CreateCondition loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.CreateCondition result = loaded;

                if (result != null)
                {
                    value.createCondition = result;
                }
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.specialStage = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.Puzzle created = new Data.Puzzle();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.Puzzle created = new Data.Puzzle();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes six ints at fields 1 to 6 in the order blue, red, purple, yellow, green, orange, then
    /// the key at field 100. The numbers, not alphabetical order, fix the layout.
    /// </summary>
    private static void Write(Data.RegenProbability value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.RegenProbability))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.RegenProbability), value.GetType());
        }

        // A zero value is omitted, so a colour with 0 reads back as 0 on a new object but leaves a
        // merged value unchanged.
        int blue = value.blue;

        if (blue != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(blue, writer);
        }
        int red = value.red;

        if (red != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(red, writer);
        }
        int purple = value.purple;

        if (purple != default(int))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(purple, writer);
        }
        int yellow = value.yellow;

        if (yellow != default(int))
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteInt32(yellow, writer);
        }
        int green = value.green;

        if (green != default(int))
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(green, writer);
        }
        int orange = value.orange;

        if (orange != default(int))
        {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(orange, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads RegenProbability. Each present colour overwrites its member, and other numbers are
    /// skipped.
    /// </summary>
    private static Data.RegenProbability Read(Data.RegenProbability value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.blue = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.red = number;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.purple = number;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.yellow = number;
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.green = number;
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.orange = number;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.RegenProbability created = new Data.RegenProbability();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.RegenProbability created = new Data.RegenProbability();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes an RNGoal: type and detailType ints (1, 2), isOnce and isAccumulation flags (3, 4),
    /// targetValue (5), allowMultiColor (6), and the key (100).
    /// </summary>
    private static void Write(Data.RNGoal value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.RNGoal))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.RNGoal), value.GetType());
        }

        // type and detailType are written as plain ints. Their meaning lies outside this
        // serializer, and only 0 is treated specially, by being omitted.
        int type = value.type;

        if (type != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(type, writer);
        }
        int detailType = value.detailType;

        if (detailType != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(detailType, writer);
        }
        bool isOnce = value.isOnce;

        if (isOnce)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isOnce, writer);
        }
        bool isAccumulation = value.isAccumulation;

        if (isAccumulation)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isAccumulation, writer);
        }
        int targetValue = value.targetValue;

        if (targetValue != default(int))
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(targetValue, writer);
        }
        bool allowMultiColor = value.allowMultiColor;

        if (allowMultiColor)
        {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(allowMultiColor, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads an RNGoal. LevelData calls this with null for every goal element, so each element
    /// starts fresh.
    /// </summary>
    private static Data.RNGoal Read(Data.RNGoal value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.type = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.detailType = number;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isOnce = flag;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isAccumulation = flag;
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.targetValue = number;
            }
            else if (field == 6)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.allowMultiColor = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.RNGoal created = new Data.RNGoal();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.RNGoal created = new Data.RNGoal();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes the five RNItem flags at fields 1 to 5, each only when true, and the key at field
    /// 100.
    /// </summary>
    private static void Write(Data.RNItem value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.RNItem))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.RNItem), value.GetType());
        }

        bool isHammer = value.isHammer;

        if (isHammer)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isHammer, writer);
        }
        bool isRowBreaker = value.isRowBreaker;

        if (isRowBreaker)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isRowBreaker, writer);
        }
        bool isColBreaker = value.isColBreaker;

        if (isColBreaker)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isColBreaker, writer);
        }
        bool isUfo = value.isUfo;

        if (isUfo)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isUfo, writer);
        }
        bool isPaint = value.isPaint;

        if (isPaint)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isPaint, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads RNItem flags. Each present field sets its member, and missing ones keep the target's
    /// value.
    /// </summary>
    private static Data.RNItem Read(Data.RNItem value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            bool flag;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isHammer = flag;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isRowBreaker = flag;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isColBreaker = flag;
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isUfo = flag;
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                flag = reader.ReadBoolean();
                value.isPaint = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.RNItem created = new Data.RNItem();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.RNItem created = new Data.RNItem();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes the outermost object: gameData (1) and modeData (2) as single sub-messages, then the
    /// EpisodePackage, GroupData and LevelData arrays at fields 3, 4 and 5. Every other type in
    /// this model is reached from here by nesting.
    /// </summary>
    private static void Write(Data.Root value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.Root))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.Root), value.GetType());
        }
        Data.GameData gameData = value.gameData;

        if (gameData != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(gameData, writer);
            Write(gameData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        Data.ModeData modeData = value.modeData;

        if (modeData != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(modeData, writer);
            Write(modeData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        // Each non-null EpisodePackage is written as its own field-3 sub-message. Nulls are
        // dropped, so indexes can shift on read.
        Data.EpisodePackage[] episodePackage = value.episodePackage;

        if (episodePackage != null)
        {
            foreach (Data.EpisodePackage element in episodePackage)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        Data.GroupData[] groupData = value.groupData;

        if (groupData != null)
        {
            foreach (Data.GroupData element in groupData)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        // levelData elements are written last, at field 5, one sub-message per non-null entry.
        Data.LevelData[] levelData = value.levelData;

        if (levelData != null)
        {
            foreach (Data.LevelData element in levelData)
            {
                if (element != null)
                {
                    ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(element, writer);
                    Write(element, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }

    /// <summary>
    /// Reads a Root. gameData and modeData merge into existing children, and the three arrays
    /// append. With an empty input the result is an empty Root.
    /// </summary>
    private static Data.Root Read(Data.Root value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            // token is shared by every branch. Each branch sets it with StartSubItem before
            // passing it to EndSubItem.
            SubItemToken token;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.Root created = new Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The existing gameData is merged into, so its int arrays grow rather than being
                // replaced when field 1 appears again.
                Data.GameData existing = value.gameData;
                token = ProtoReader.StartSubItem(reader);
                Data.GameData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.GameData result = loaded;

                if (result != null)
                {
                    value.gameData = result;
                }
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.Root created = new Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.ModeData existing = value.modeData;
                token = ProtoReader.StartSubItem(reader);
                Data.ModeData loaded = Read(existing, reader);
                ProtoReader.EndSubItem(token, reader);
                Data.ModeData result = loaded;

                if (result != null)
                {
                    value.modeData = result;
                }
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.Root created = new Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.EpisodePackage[] existing = value.episodePackage;
                Data.EpisodePackage[] combined;
                System.Collections.Generic.List<Data.EpisodePackage> list = new System.Collections.Generic.List<Data.EpisodePackage>();
                // number is local to this branch and reused for the copy offset after the loop.
                int number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.EpisodePackage> target = list;
                    token = ProtoReader.StartSubItem(reader);
                    // Each EpisodePackage starts from null. Its arrays therefore hold only what
                    // this sub-message carries.
                    Data.EpisodePackage element = Read((Data.EpisodePackage)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.EpisodePackage[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.EpisodePackage[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.episodePackage = combined;
                }
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.Root created = new Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.GroupData[] existing = value.groupData;
                Data.GroupData[] combined;
                System.Collections.Generic.List<Data.GroupData> list = new System.Collections.Generic.List<Data.GroupData>();
                int number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.GroupData> target = list;
                    token = ProtoReader.StartSubItem(reader);
                    Data.GroupData element = Read((Data.GroupData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.GroupData[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.GroupData[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.groupData = combined;
                }
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.Root created = new Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                Data.LevelData[] existing = value.levelData;
                Data.LevelData[] combined;
                System.Collections.Generic.List<Data.LevelData> list = new System.Collections.Generic.List<Data.LevelData>();
                int number = reader.FieldNumber;

                do
                {
                    System.Collections.Generic.List<Data.LevelData> target = list;
                    token = ProtoReader.StartSubItem(reader);
                    // Each LevelData element is read fresh and then appended after any LevelData
                    // already on the target.
                    Data.LevelData element = Read((Data.LevelData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    target.Add(element);
                }
                while (reader.TryReadFieldHeader(number));
                Data.LevelData[] source = existing;
                int length;

                if (existing == null)
                {
                    length = 0;
                }
                else
                {
                    length = source.Length;
                }

                number = length;
                combined = new Data.LevelData[length + list.Count];

                if (number != 0)
                {
                    existing.CopyTo(combined, 0);
                }

                list.CopyTo(combined, number);

                if (combined != null)
                {
                    value.levelData = combined;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.Root created = new Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Root has no key field, so even field 100 is skipped here.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.Root created = new Data.Root();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes oneStar, twoStar and threeStar at fields 1 to 3, the isMove and isTime flags at
    /// fields 10 and 11, and the key at field 100.
    /// </summary>
    private static void Write(Data.StarTakeCondition value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.StarTakeCondition))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.StarTakeCondition), value.GetType());
        }

        int oneStar = value.oneStar;

        if (oneStar != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(oneStar, writer);
        }
        int twoStar = value.twoStar;

        if (twoStar != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(twoStar, writer);
        }
        int threeStar = value.threeStar;

        if (threeStar != default(int))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(threeStar, writer);
        }
        // isMove and isTime skip ahead to fields 10 and 11. Numbers 4 to 9 are not written and are
        // skipped by Read.
        bool isMove = value.isMove;

        if (isMove)
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isMove, writer);
        }
        bool isTime = value.isTime;

        if (isTime)
        {
            ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
            ProtoWriter.WriteBoolean(isTime, writer);
        }
        string key = value.key;

        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }

    /// <summary>
    /// Reads StarTakeCondition. Each present field overwrites, and the gaps and unknown numbers are
    /// skipped.
    /// </summary>
    private static Data.StarTakeCondition Read(Data.StarTakeCondition value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.oneStar = number;
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.twoStar = number;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                number = reader.ReadInt32();
                value.threeStar = number;
            }
            else if (field == 10)
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isMove = flag;
            }
            else if (field == 11)
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                bool flag = reader.ReadBoolean();
                value.isTime = flag;
            }
            else if (field == 100)
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string text = reader.ReadString();

                if (text != null)
                {
                    value.key = text;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.StarTakeCondition created = new Data.StarTakeCondition();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.StarTakeCondition created = new Data.StarTakeCondition();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Writes TutorialMapData: the blockerMissions string (1), touchLimit (2), and three raw byte
    /// arrays at fields 3 to 5. There is no key field.
    /// </summary>
    private static void Write(Data.TutorialMapData value, ProtoWriter writer)
    {
        if (value.GetType() != typeof(Data.TutorialMapData))
        {
            TypeModel.ThrowUnexpectedSubtype(typeof(Data.TutorialMapData), value.GetType());
        }
        string blockerMissions = value.blockerMissions;

        if (blockerMissions != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(blockerMissions, writer);
        }
        int touchLimit = value.touchLimit;

        if (touchLimit != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(touchLimit, writer);
        }
        // map, layeredMap and blockerlifeMap are each written as raw bytes when non-null, each
        // under its own number.
        byte[] map = value.map;

        if (map != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
            ProtoWriter.WriteBytes(map, writer);
        }
        byte[] layeredMap = value.layeredMap;

        if (layeredMap != null)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
            ProtoWriter.WriteBytes(layeredMap, writer);
        }
        byte[] blockerlifeMap = value.blockerlifeMap;

        if (blockerlifeMap != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
            ProtoWriter.WriteBytes(blockerlifeMap, writer);
        }
    }

    /// <summary>
    /// Reads TutorialMapData. The string and int overwrite, and the three byte arrays append via
    /// AppendBytes.
    /// </summary>
    private static Data.TutorialMapData Read(Data.TutorialMapData value, ProtoReader reader)
    {
        int field;

        while ((field = reader.ReadFieldHeader()) > 0)
        {
            // text is used only by the field-1 branch, but it is declared here for the whole
            // iteration.
            string text;

            if (field == 1)
            {
                if (value == null)
                {
                    Data.TutorialMapData created = new Data.TutorialMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                text = reader.ReadString();

                if (text != null)
                {
                    value.blockerMissions = text;
                }
            }
            else if (field == 2)
            {
                if (value == null)
                {
                    Data.TutorialMapData created = new Data.TutorialMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int number = reader.ReadInt32();
                value.touchLimit = number;
            }
            else if (field == 3)
            {
                if (value == null)
                {
                    Data.TutorialMapData created = new Data.TutorialMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Bytes are appended to map. A second field 3, or a merge into a tutorial that
                // already has a map, concatenates the two byte sequences.
                byte[] bytes = ProtoReader.AppendBytes(value.map, reader);

                if (bytes != null)
                {
                    value.map = bytes;
                }
            }
            else if (field == 4)
            {
                if (value == null)
                {
                    Data.TutorialMapData created = new Data.TutorialMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                byte[] bytes = ProtoReader.AppendBytes(value.layeredMap, reader);

                if (bytes != null)
                {
                    value.layeredMap = bytes;
                }
            }
            else if (field == 5)
            {
                if (value == null)
                {
                    Data.TutorialMapData created = new Data.TutorialMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                byte[] bytes = ProtoReader.AppendBytes(value.blockerlifeMap, reader);

                if (bytes != null)
                {
                    value.blockerlifeMap = bytes;
                }
            }
            else
            {
                if (value == null)
                {
                    Data.TutorialMapData created = new Data.TutorialMapData();
                    ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Unknown numbers, including 100, are skipped.
                reader.SkipField();
            }
        }

        if (value == null)
        {
            Data.TutorialMapData created = new Data.TutorialMapData();
            ProtoReader.NoteObject(created, reader);
            value = created;
        }

        return value;
    }

    /// <summary>
    /// Returns the type's index in knownTypes, which is the key used by Serialize and Deserialize.
    /// An unlisted type gives -1, and no case in either switch handles it.
    /// </summary>
    protected override int GetKeyImpl(Type type)
    {
        return Array.IndexOf<Type>(knownTypes, type);
    }

    /// <summary>
    /// Casts value to the type at knownTypes[key] and writes its members into the current message.
    /// A value whose type does not match the key fails at the cast.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter writer)
    {
        switch (key)
        {
            // An unlisted key writes nothing and returns without error.
            default:
                return;
            case 0:
                // Key 0 is Data.Adventure because it is first in knownTypes. Every case below
                // follows the array's order.
                Write((Data.Adventure)value, writer);
                break;
            case 1:
                Write((Data.BlockerMapData)value, writer);
                break;
            case 2:
                Write((Data.BlockerSpawnData)value, writer);
                break;
            case 3:
                Write((Data.CreateCondition)value, writer);
                break;
            case 4:
                Write((Data.EpisodePackage)value, writer);
                break;
            case 5:
                Write((Data.GameData)value, writer);
                break;
            case 6:
                Write((Data.Goal)value, writer);
                break;
            case 7:
                Write((Data.GroupData)value, writer);
                break;
            case 8:
                Write((Data.Item)value, writer);
                break;
            case 9:
                Write((Data.LevelData)value, writer);
                break;
            case 10:
                Write((Data.LimitCondition)value, writer);
                break;
            case 11:
                Write((Data.MapData)value, writer);
                break;
            case 12:
                Write((Data.ModeData)value, writer);
                break;
            case 13:
                Write((Data.Puzzle)value, writer);
                break;
            case 14:
                Write((Data.RegenProbability)value, writer);
                break;
            case 15:
                Write((Data.RNGoal)value, writer);
                break;
            case 16:
                Write((Data.RNItem)value, writer);
                break;
            case 17:
                // Writing a Root through key 17 recurses into the Write of every type it contains.
                Write((Data.Root)value, writer);
                break;
            case 18:
                Write((Data.StarTakeCondition)value, writer);
                break;
            case 19:
                Write((Data.TutorialMapData)value, writer);
                break;
        }
    }

    /// <summary>
    /// Casts value, which is either an existing instance to merge into or null, to the type for
    /// key, and returns the Read result as object. value must already be of that type or null, or
    /// the cast fails.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader reader)
    {
        switch (key)
        {
            // An unlisted key returns null without reading. For a listed key the result is never
            // null, because every Read creates an instance when needed.
            default:
                return null;
            case 0:
                // Passing a non-null Adventure merges the input into it, and the same object is
                // returned.
                return Read((Data.Adventure)value, reader);
            case 1:
                return Read((Data.BlockerMapData)value, reader);
            case 2:
                return Read((Data.BlockerSpawnData)value, reader);
            case 3:
                return Read((Data.CreateCondition)value, reader);
            case 4:
                return Read((Data.EpisodePackage)value, reader);
            case 5:
                return Read((Data.GameData)value, reader);
            case 6:
                return Read((Data.Goal)value, reader);
            case 7:
                return Read((Data.GroupData)value, reader);
            case 8:
                return Read((Data.Item)value, reader);
            case 9:
                return Read((Data.LevelData)value, reader);
            case 10:
                return Read((Data.LimitCondition)value, reader);
            case 11:
                return Read((Data.MapData)value, reader);
            case 12:
                return Read((Data.ModeData)value, reader);
            case 13:
                return Read((Data.Puzzle)value, reader);
            case 14:
                return Read((Data.RegenProbability)value, reader);
            case 15:
                return Read((Data.RNGoal)value, reader);
            case 16:
                return Read((Data.RNItem)value, reader);
            case 17:
                // Reading a Root through key 17 pulls in every nested reader, starting from an
                // existing Root if one is supplied.
                return Read((Data.Root)value, reader);
            case 18:
                return Read((Data.StarTakeCondition)value, reader);
            case 19:
                return Read((Data.TutorialMapData)value, reader);
        }
    }
}
