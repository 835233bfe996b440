/*
 * Defines six protobuf message classes exchanged between client and server, carrying error codes,
 * player and configuration identifiers, order data and receipt data. Each class implements
 * IMessage, so the Google.Protobuf runtime can parse, serialize, clone, compare and print it. All
 * follow one pattern: a static parser that builds empty instances, a descriptor looked up by index
 * in a shared reflection descriptor, and backing fields with default values. WriteTo,
 * CalculateSize, MergeFrom and GetHashCode all skip fields that are still at their default.
 * Parsing reads tags in a loop, dispatches on the combined field number and wire type, and skips
 * anything it does not recognize.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Protocols {
  #region Messages

  ///<summary>
  /// 请求领取勋章的奖励
  ///</summary>
  public sealed class AckGetMedalAward : pb::IMessage<AckGetMedalAward> {
    /// <summary>
    /// Shared parser whose factory creates a fresh empty message for each parse, so the static
    /// instance carries no per-message state between calls.
    /// </summary>
    private static readonly pb::MessageParser<AckGetMedalAward> _parser = new pb::MessageParser<AckGetMedalAward>(() => new AckGetMedalAward());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<AckGetMedalAward> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 58 picks this type out of the shared file descriptor's message list. It must match
      // this message's position there, or reflection and JSON formatting describe the wrong type.
      get { return global::Protocols.ProtoShareReflection.Descriptor.MessageTypes[58]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AckGetMedalAward() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AckGetMedalAward(AckGetMedalAward other) : this() {
      // Copies the single field. An enum is a value type, so the clone shares nothing with its
      // source.
      error_code_ = other.error_code_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AckGetMedalAward Clone() {
      return new AckGetMedalAward(this);
    }

    /// <summary>Field number for the "error_code" field.</summary>
    public const int error_codeFieldNumber = 1;
    /// <summary>
    /// Starts at Sucess, which every method here treats as the unset value: it is never written,
    /// never hashed and never merged over a value already set.
    /// </summary>
    private global::Protocols.ItemError error_code_ = global::Protocols.ItemError.Sucess;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protocols.ItemError error_code {
      get { return error_code_; }
      set {
        error_code_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, so the typed overload returns false instead of
      // throwing.
      return Equals(other as AckGetMedalAward);
    }

    /// <summary>
    /// Null is unequal and the same reference is equal. Otherwise every field must match, including
    /// fields left at their default.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(AckGetMedalAward other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (error_code != other.error_code) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in only non-default fields, so a message whose fields are
      // all at their defaults hashes to 1. Equal messages still hash alike because Equals compares
      // the same fields.
      int hash = 1;
      if (error_code != global::Protocols.ItemError.Sucess) hash ^= error_code.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as diagnostic JSON through the protobuf formatter, which names fields
      // using the descriptor above.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 8 is field 1 with varint wire type, (1 << 3) | 0. A Sucess value is omitted, so a
      // message left at its default serializes to zero bytes.
      if (error_code != global::Protocols.ItemError.Sucess) {
        output.WriteRawTag(8);
        output.WriteEnum((int) error_code);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (error_code != global::Protocols.ItemError.Sucess) {
        // One tag byte plus the varint size of the enum number; a value of 3 costs 1 + 1 = 2
        // bytes. This condition must mirror WriteTo, or the declared length will not match the
        // bytes written.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) error_code);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(AckGetMedalAward other) {
      if (other == null) {
        return;
      }
      // Only a non-default source value overwrites. Merging a message whose error code is Sucess
      // leaves the current value unchanged, so a merge can never reset this field.
      if (other.error_code != global::Protocols.ItemError.Sucess) {
        error_code = other.error_code;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. If a field appears twice, the
      // last value read wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unknown tags are skipped rather than failing the parse. This includes a known field
            // number arriving with an unexpected wire type, such as field 1 as tag 9.
            input.SkipLastField();
            break;
          case 8: {
            // The integer read is cast to the enum with no range check, so a number outside the
            // declared members is kept as it is.
            error_code_ = (global::Protocols.ItemError) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  ///<summary>
  /// 通知新勋章，上线或者勋章过期
  ///</summary>
  public sealed class NtfNewMedal : pb::IMessage<NtfNewMedal> {
    private static readonly pb::MessageParser<NtfNewMedal> _parser = new pb::MessageParser<NtfNewMedal>(() => new NtfNewMedal());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NtfNewMedal> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 59 in the shared descriptor's message list; the same position rule applies.
      get { return global::Protocols.ProtoShareReflection.Descriptor.MessageTypes[59]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NtfNewMedal() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NtfNewMedal(NtfNewMedal other) : this() {
      // Both fields are immutable values (a long and a string), so copying them yields an
      // independent clone.
      playerID_ = other.playerID_;
      medal_id_ = other.medal_id_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NtfNewMedal Clone() {
      return new NtfNewMedal(this);
    }

    /// <summary>Field number for the "playerID" field.</summary>
    public const int playerIDFieldNumber = 1;
    /// <summary>
    /// Zero is the default and is never written to the wire.
    /// </summary>
    private long playerID_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long playerID {
      get { return playerID_; }
      set {
        playerID_ = value;
      }
    }

    /// <summary>Field number for the "medal_id" field.</summary>
    public const int medal_idFieldNumber = 2;
    private string medal_id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string medal_id {
      get { return medal_id_; }
      set {
        // CheckNotNull throws on null, which keeps medal_id non-null, so the Length checks in the
        // other methods never dereference null.
        medal_id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NtfNewMedal);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NtfNewMedal other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (playerID != other.playerID) return false;
      if (medal_id != other.medal_id) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Each non-default field is folded in independently; an empty medal_id and a zero playerID
      // leave the hash at 1.
      if (playerID != 0L) hash ^= playerID.GetHashCode();
      if (medal_id.Length != 0) hash ^= medal_id.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (playerID != 0L) {
        output.WriteRawTag(8);
        // Tag 8 is field 1 as a varint. Int64 is not zigzag encoded, so a negative playerID
        // becomes a ten-byte varint.
        output.WriteInt64(playerID);
      }
      if (medal_id.Length != 0) {
        // Tag 18 is field 2 with length-delimited wire type, (2 << 3) | 2, followed by the UTF-8
        // byte length and the bytes.
        output.WriteRawTag(18);
        output.WriteString(medal_id);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (playerID != 0L) {
        // For example, playerID 300 needs a two-byte varint, so this adds 1 + 2 = 3 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(playerID);
      }
      if (medal_id.Length != 0) {
        // String size includes the length prefix: medal_id "abc" adds 1 tag byte + 1 length byte +
        // 3 data bytes = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(medal_id);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NtfNewMedal other) {
      if (other == null) {
        return;
      }
      // A zero or empty value in the source counts as absent and leaves this instance's field as
      // it is.
      if (other.playerID != 0L) {
        playerID = other.playerID;
      }
      if (other.medal_id.Length != 0) {
        medal_id = other.medal_id;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 8: {
            playerID = input.ReadInt64();
            break;
          }
          case 18: {
            // Assigned through the property, so the setter's null check also runs on parsed
            // strings.
            medal_id = input.ReadString();
            break;
          }
        }
      }
    }

  }

  ///<summary>
  /// 通知领取成就奖励，可能上线(缓存)，也可能成就达成(实时)
  ///</summary>
  public sealed class NtfGetRankAward : pb::IMessage<NtfGetRankAward> {
    private static readonly pb::MessageParser<NtfGetRankAward> _parser = new pb::MessageParser<NtfGetRankAward>(() => new NtfGetRankAward());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NtfGetRankAward> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 60 in the shared descriptor's message list.
      get { return global::Protocols.ProtoShareReflection.Descriptor.MessageTypes[60]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NtfGetRankAward() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NtfGetRankAward(NtfGetRankAward other) : this() {
      configID_ = other.configID_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NtfGetRankAward Clone() {
      return new NtfGetRankAward(this);
    }

    /// <summary>Field number for the "configID" field.</summary>
    public const int configIDFieldNumber = 1;
    /// <summary>
    /// Empty string is the default. An empty configID is neither written nor hashed, so on the wire
    /// it cannot be told apart from one never set.
    /// </summary>
    private string configID_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string configID {
      get { return configID_; }
      set {
        configID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NtfGetRankAward);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NtfGetRankAward other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (configID != other.configID) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (configID.Length != 0) hash ^= configID.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (configID.Length != 0) {
        // Tag 10 is field 1 with length-delimited wire type, (1 << 3) | 2.
        output.WriteRawTag(10);
        output.WriteString(configID);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (configID.Length != 0) {
        // A 200-character ASCII configID adds 1 tag byte, 2 length-prefix bytes (200 exceeds 127)
        // and 200 data bytes, 203 in total.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(configID);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NtfGetRankAward other) {
      if (other == null) {
        return;
      }
      // Only a non-empty configID replaces the current one.
      if (other.configID.Length != 0) {
        configID = other.configID;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          // A string field matches only when it arrives length-delimited. The same field number
          // sent as a varint (tag 8) falls to the default branch and is skipped.
          case 10: {
            configID = input.ReadString();
            break;
          }
        }
      }
    }

  }

  ///<summary>
  /// client ——> server
  /// 请求生成订单
  ///</summary>
  public sealed class ReqOrderForm : pb::IMessage<ReqOrderForm> {
    private static readonly pb::MessageParser<ReqOrderForm> _parser = new pb::MessageParser<ReqOrderForm>(() => new ReqOrderForm());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ReqOrderForm> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 61 in the shared descriptor's message list.
      get { return global::Protocols.ProtoShareReflection.Descriptor.MessageTypes[61]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReqOrderForm() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReqOrderForm(ReqOrderForm other) : this() {
      // Strings are immutable, so sharing the same instances between original and copy is enough
      // for Clone.
      shopID_ = other.shopID_;
      itemID_ = other.itemID_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReqOrderForm Clone() {
      return new ReqOrderForm(this);
    }

    /// <summary>Field number for the "shopID" field.</summary>
    public const int shopIDFieldNumber = 1;
    private string shopID_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string shopID {
      get { return shopID_; }
      set {
        // Rejects null so shopID always has a Length to test; the same holds for itemID below.
        shopID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "itemID" field.</summary>
    public const int itemIDFieldNumber = 2;
    private string itemID_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string itemID {
      get { return itemID_; }
      set {
        itemID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ReqOrderForm);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ReqOrderForm other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String != compares values ordinally, not references, so two separately parsed but
      // identical IDs are equal.
      if (shopID != other.shopID) return false;
      if (itemID != other.itemID) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Empty IDs are left out of the hash, matching their omission from serialization.
      if (shopID.Length != 0) hash ^= shopID.GetHashCode();
      if (itemID.Length != 0) hash ^= itemID.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (shopID.Length != 0) {
        // Field 1 (tag 10) is written before field 2 (tag 18). Parsing does not rely on this
        // order, since the switch accepts tags in any sequence.
        output.WriteRawTag(10);
        output.WriteString(shopID);
      }
      if (itemID.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(itemID);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (shopID.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(shopID);
      }
      if (itemID.Length != 0) {
        // With shopID "s1" and itemID "i22", the total is (1 + 1 + 2) + (1 + 1 + 3) = 9 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(itemID);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ReqOrderForm other) {
      if (other == null) {
        return;
      }
      // Each ID is merged independently; an empty source shopID keeps the current shopID while a
      // non-empty itemID still replaces its value.
      if (other.shopID.Length != 0) {
        shopID = other.shopID;
      }
      if (other.itemID.Length != 0) {
        itemID = other.itemID;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            // Both strings are read as UTF-8 and assigned through the properties, which keeps the
            // non-null rule.
            shopID = input.ReadString();
            break;
          }
          case 18: {
            itemID = input.ReadString();
            break;
          }
        }
      }
    }

  }

  ///<summary>
  /// server ——> client
  /// 订单回执
  ///</summary>
  public sealed class AckOrderForm : pb::IMessage<AckOrderForm> {
    private static readonly pb::MessageParser<AckOrderForm> _parser = new pb::MessageParser<AckOrderForm>(() => new AckOrderForm());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<AckOrderForm> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 62 in the shared descriptor's message list.
      get { return global::Protocols.ProtoShareReflection.Descriptor.MessageTypes[62]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AckOrderForm() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AckOrderForm(AckOrderForm other) : this() {
      // Copies all three fields; each is immutable or a value type.
      orderFormID_client_ = other.orderFormID_client_;
      transactionState_ = other.transactionState_;
      safe_ = other.safe_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AckOrderForm Clone() {
      return new AckOrderForm(this);
    }

    /// <summary>Field number for the "orderFormID_client" field.</summary>
    public const int orderFormID_clientFieldNumber = 1;
    private string orderFormID_client_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string orderFormID_client {
      get { return orderFormID_client_; }
      set {
        orderFormID_client_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "transactionState" field.</summary>
    public const int transactionStateFieldNumber = 2;
    /// <summary>
    /// No initializer, so it holds the enum's zero value. Every method here compares against Paying
    /// as the value to omit.
    /// </summary>
    private global::Protocols.TransactionState transactionState_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protocols.TransactionState transactionState {
      get { return transactionState_; }
      set {
        transactionState_ = value;
      }
    }

    /// <summary>Field number for the "safe" field.</summary>
    public const int safeFieldNumber = 3;
    /// <summary>
    /// False by default; only true is written, hashed or merged.
    /// </summary>
    private bool safe_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool safe {
      get { return safe_; }
      set {
        safe_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as AckOrderForm);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(AckOrderForm other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (orderFormID_client != other.orderFormID_client) return false;
      if (transactionState != other.transactionState) return false;
      if (safe != other.safe) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (orderFormID_client.Length != 0) hash ^= orderFormID_client.GetHashCode();
      if (transactionState != global::Protocols.TransactionState.Paying) hash ^= transactionState.GetHashCode();
      // Only a true safe flag changes the hash.
      if (safe != false) hash ^= safe.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (orderFormID_client.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(orderFormID_client);
      }
      if (transactionState != global::Protocols.TransactionState.Paying) {
        // Tag 16 is field 2 as a varint, (2 << 3) | 0.
        output.WriteRawTag(16);
        output.WriteEnum((int) transactionState);
      }
      if (safe != false) {
        // Tag 24 is field 3 as a varint; true is written as the single byte 1.
        output.WriteRawTag(24);
        output.WriteBool(safe);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (orderFormID_client.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(orderFormID_client);
      }
      if (transactionState != global::Protocols.TransactionState.Paying) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) transactionState);
      }
      if (safe != false) {
        // A bool always takes one tag byte and one value byte. With a 10-character ASCII ID, a
        // non-default state below 128 and safe set, the total is (1 + 1 + 10) + (1 + 1) + (1 + 1)
        // = 16 bytes.
        size += 1 + 1;
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(AckOrderForm other) {
      if (other == null) {
        return;
      }
      if (other.orderFormID_client.Length != 0) {
        orderFormID_client = other.orderFormID_client;
      }
      // A merge therefore cannot set transactionState back to Paying or safe back to false; doing
      // that takes a direct assignment.
      if (other.transactionState != global::Protocols.TransactionState.Paying) {
        transactionState = other.transactionState;
      }
      if (other.safe != false) {
        safe = other.safe;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            orderFormID_client = input.ReadString();
            break;
          }
          case 16: {
            // Stored through the backing field with an unchecked cast, like the other enum fields
            // here.
            transactionState_ = (global::Protocols.TransactionState) input.ReadEnum();
            break;
          }
          case 24: {
            // Decodes any nonzero varint as true.
            safe = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  ///<summary>
  /// client ——> server
  /// 请求验证订单
  ///
  /// server ——> client
  /// 请求验证订单的回执
  ///</summary>
  public sealed class ReqValidatingReceipt : pb::IMessage<ReqValidatingReceipt> {
    private static readonly pb::MessageParser<ReqValidatingReceipt> _parser = new pb::MessageParser<ReqValidatingReceipt>(() => new ReqValidatingReceipt());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ReqValidatingReceipt> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 63 in the shared descriptor's message list.
      get { return global::Protocols.ProtoShareReflection.Descriptor.MessageTypes[63]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReqValidatingReceipt() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReqValidatingReceipt(ReqValidatingReceipt other) : this() {
      // Copies all four fields; strings and the enum need no deep copy.
      orderFormID_client_ = other.orderFormID_client_;
      paymentPlatform_ = other.paymentPlatform_;
      receiptData_ = other.receiptData_;
      error_code_ = other.error_code_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReqValidatingReceipt Clone() {
      return new ReqValidatingReceipt(this);
    }

    /// <summary>Field number for the "orderFormID_client" field.</summary>
    public const int orderFormID_clientFieldNumber = 1;
    private string orderFormID_client_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string orderFormID_client {
      get { return orderFormID_client_; }
      set {
        orderFormID_client_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "paymentPlatform" field.</summary>
    public const int paymentPlatformFieldNumber = 2;
    /// <summary>
    /// Initialized to the PaymentPlatform member that every method here treats as the default. That
    /// value is never written, so a receiver parsing an empty field 2 gets this same member back.
    /// </summary>
    private global::Protocols.PaymentPlatform paymentPlatform_ = global::Protocols.PaymentPlatform.Apple;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protocols.PaymentPlatform paymentPlatform {
      get { return paymentPlatform_; }
      set {
        paymentPlatform_ = value;
      }
    }

    /// <summary>Field number for the "receiptData" field.</summary>
    public const int receiptDataFieldNumber = 3;
    private string receiptData_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string receiptData {
      get { return receiptData_; }
      set {
        receiptData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "error_code" field.</summary>
    public const int error_codeFieldNumber = 4;
    /// <summary>
    /// A string, unlike the enum error code in AckGetMedalAward, so its default is the empty string
    /// rather than an enum member.
    /// </summary>
    private string error_code_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string error_code {
      get { return error_code_; }
      set {
        error_code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ReqValidatingReceipt);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ReqValidatingReceipt other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (orderFormID_client != other.orderFormID_client) return false;
      // The enum is compared by value, and the three strings ordinally.
      if (paymentPlatform != other.paymentPlatform) return false;
      if (receiptData != other.receiptData) return false;
      if (error_code != other.error_code) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (orderFormID_client.Length != 0) hash ^= orderFormID_client.GetHashCode();
      // The platform contributes only when it differs from its initial member.
      if (paymentPlatform != global::Protocols.PaymentPlatform.Apple) hash ^= paymentPlatform.GetHashCode();
      if (receiptData.Length != 0) hash ^= receiptData.GetHashCode();
      if (error_code.Length != 0) hash ^= error_code.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (orderFormID_client.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(orderFormID_client);
      }
      if (paymentPlatform != global::Protocols.PaymentPlatform.Apple) {
        output.WriteRawTag(16);
        output.WriteEnum((int) paymentPlatform);
      }
      if (receiptData.Length != 0) {
        // Tag 26 is field 3 length-delimited, (3 << 3) | 2.
        output.WriteRawTag(26);
        output.WriteString(receiptData);
      }
      if (error_code.Length != 0) {
        // Tag 34 is field 4 length-delimited, (4 << 3) | 2.
        output.WriteRawTag(34);
        output.WriteString(error_code);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (orderFormID_client.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(orderFormID_client);
      }
      if (paymentPlatform != global::Protocols.PaymentPlatform.Apple) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) paymentPlatform);
      }
      if (receiptData.Length != 0) {
        // Receipt data can be long: a 20,000-byte receipt needs a three-byte length prefix, adding
        // 1 + 3 + 20,000 = 20,004 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(receiptData);
      }
      if (error_code.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(error_code);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ReqValidatingReceipt other) {
      if (other == null) {
        return;
      }
      if (other.orderFormID_client.Length != 0) {
        orderFormID_client = other.orderFormID_client;
      }
      // Merging from a message left at the initial platform keeps the current platform.
      if (other.paymentPlatform != global::Protocols.PaymentPlatform.Apple) {
        paymentPlatform = other.paymentPlatform;
      }
      if (other.receiptData.Length != 0) {
        receiptData = other.receiptData;
      }
      if (other.error_code.Length != 0) {
        error_code = other.error_code;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            orderFormID_client = input.ReadString();
            break;
          }
          case 16: {
            // The unchecked cast keeps platform numbers not declared in the enum.
            paymentPlatform_ = (global::Protocols.PaymentPlatform) input.ReadEnum();
            break;
          }
          case 26: {
            receiptData = input.ReadString();
            break;
          }
          case 34: {
            // The last field read; any further tags in the stream fall to the default branch and
            // are skipped.
            error_code = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
