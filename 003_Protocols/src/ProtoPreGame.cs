/*
 * Defines four protocol-buffer message classes for the account steps before entering the game: a
 * registration request and its reply, and a pre-login request and its reply, which carries a salt,
 * a timestamp and a guest id. Each class follows one pattern. A static parser creates empty
 * instances, and the properties hold proto3 fields whose defaults (empty string, zero enum, zero
 * long) count as unset. WriteTo and CalculateSize handle only non-default fields, and the two
 * MergeFrom overloads either copy from another message or decode a byte stream. Descriptors are
 * looked up in ProtoPreGameReflection by position, so these classes rely on that descriptor
 * listing them at matching indexes. WriteTo and CalculateSize must agree field by field, because
 * protobuf serialisation sizes the buffer with one and fills it with the other.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Protocols {
#region Messages

/// <summary>
/// 注册账号
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ReqRegister : pb::IMessage<ReqRegister> {
  /// <summary>
  /// Shared parser whose factory returns a fresh, empty ReqRegister each time; the incoming bytes
  /// are then decoded into it by MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<ReqRegister> _parser = new pb::MessageParser<ReqRegister>(() => new ReqRegister());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ReqRegister> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Position 11 in the file descriptor's message list; if that list is reordered, this index
    // must change with it or reflection will describe the wrong type.
    get { return global::Protocols.ProtoPreGameReflection.Descriptor.MessageTypes[11]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReqRegister() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReqRegister(ReqRegister other) : this() {
    account_ = other.account_;
    accountType_ = other.accountType_;
    password_ = other.password_;
    verifycode_ = other.verifycode_;
    personID_ = other.personID_;
    personName_ = other.personName_;
    CDkey_ = other.CDkey_;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReqRegister Clone() {
    return new ReqRegister(this);
  }

  /// <summary>Field number for the "account" field.</summary>
  public const int accountFieldNumber = 1;
  /// <summary>
  /// Starts as the empty string, never null, and the setter rejects null, so the Length checks in
  /// WriteTo, CalculateSize and GetHashCode cannot throw.
  /// </summary>
  private string account_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string account {
    get { return account_; }
    set {
      // CheckNotNull throws ArgumentNullException on null; an empty string is accepted and means
      // the field is unset on the wire.
      account_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "accountType" field.</summary>
  public const int accountTypeFieldNumber = 2;
  /// <summary>
  /// Zero is the enum default; it is never written, and it reads back as zero when the field is
  /// absent from the input.
  /// </summary>
  private global::Protocols.AccountType accountType_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protocols.AccountType accountType {
    get { return accountType_; }
    set {
      accountType_ = value;
    }
  }

  /// <summary>Field number for the "password" field.</summary>
  public const int passwordFieldNumber = 3;
  private string password_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string password {
    get { return password_; }
    set {
      password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "verifycode" field.</summary>
  public const int verifycodeFieldNumber = 4;
  private string verifycode_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string verifycode {
    get { return verifycode_; }
    set {
      verifycode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "personID" field.</summary>
  public const int personIDFieldNumber = 5;
  private string personID_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string personID {
    get { return personID_; }
    set {
      personID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "personName" field.</summary>
  public const int personNameFieldNumber = 6;
  private string personName_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string personName {
    get { return personName_; }
    set {
      personName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "CDkey" field.</summary>
  public const int CDkeyFieldNumber = 7;
  private string CDkey_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CDkey {
    get { return CDkey_; }
    set {
      CDkey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as-cast turns an argument of any other type into null, and the typed overload answers
    // null with false.
    return Equals(other as ReqRegister);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ReqRegister other) {
    // Null is checked first, then the reference shortcut, so comparing an instance with itself
    // returns true without reading any field.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Strings compare by value with !=, so two separately built messages holding the same text are
    // equal.
    if (account != other.account) return false;
    if (accountType != other.accountType) return false;
    if (password != other.password) return false;
    if (verifycode != other.verifycode) return false;
    if (personID != other.personID) return false;
    if (personName != other.personName) return false;
    if (CDkey != other.CDkey) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only non-default fields, so an empty message hashes to 1 and
    // messages that Equals calls equal always hash alike.
    int hash = 1;
    if (account.Length != 0) hash ^= account.GetHashCode();
    if (accountType != 0) hash ^= accountType.GetHashCode();
    if (password.Length != 0) hash ^= password.GetHashCode();
    if (verifycode.Length != 0) hash ^= verifycode.GetHashCode();
    if (personID.Length != 0) hash ^= personID.GetHashCode();
    if (personName.Length != 0) hash ^= personName.GetHashCode();
    if (CDkey.Length != 0) hash ^= CDkey.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Renders the message as JSON for debugging; fields at their default are left out of that
    // text.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Proto3 rule: a field at its default is skipped entirely, so an all-default message writes
    // zero bytes.
    if (account.Length != 0) {
      // Tag 10 is (field 1 << 3) | wire type 2, the length-delimited type used for strings;
      // WriteString then emits the UTF-8 byte length followed by the bytes.
      output.WriteRawTag(10);
      output.WriteString(account);
    }
    if (accountType != 0) {
      // Tag 16 is (2 << 3) | 0, field 2 as a varint, which is how enum values travel.
      output.WriteRawTag(16);
      output.WriteEnum((int) accountType);
    }
    if (password.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(password);
    }
    if (verifycode.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(verifycode);
    }
    if (personID.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(personID);
    }
    if (personName.Length != 0) {
      output.WriteRawTag(50);
      output.WriteString(personName);
    }
    if (CDkey.Length != 0) {
      // Tag 58 is (7 << 3) | 2; across fields 1 to 7 the tags run 10, 16, 26, 34, 42, 50, 58, and
      // each fits in one byte.
      output.WriteRawTag(58);
      output.WriteString(CDkey);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Must count exactly the bytes WriteTo emits. The leading 1 for each field is its one-byte
    // tag, which holds because every field number here is below 16.
    int size = 0;
    if (account.Length != 0) {
      // Example: account "abc" costs 1 tag byte + 1 length byte + 3 UTF-8 bytes = 5.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(account);
    }
    if (accountType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) accountType);
    }
    if (password.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(password);
    }
    if (verifycode.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(verifycode);
    }
    if (personID.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(personID);
    }
    if (personName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(personName);
    }
    if (CDkey.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(CDkey);
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ReqRegister other) {
    // A null source is ignored rather than raising an error.
    if (other == null) {
      return;
    }
    // Only non-default source fields overwrite this message, so a merge can set a field but never
    // clear one; to blank a field, assign it directly.
    if (other.account.Length != 0) {
      account = other.account;
    }
    if (other.accountType != 0) {
      accountType = other.accountType;
    }
    if (other.password.Length != 0) {
      password = other.password;
    }
    if (other.verifycode.Length != 0) {
      verifycode = other.verifycode;
    }
    if (other.personID.Length != 0) {
      personID = other.personID;
    }
    if (other.personName.Length != 0) {
      personName = other.personName;
    }
    if (other.CDkey.Length != 0) {
      CDkey = other.CDkey;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop; if a field appears twice,
    // its last value wins.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognised tags are skipped, including a known field number sent with a different
          // wire type, so such data is dropped rather than failing the parse.
          input.SkipLastField();
          break;
        case 10: {
          account = input.ReadString();
          break;
        }
        case 16: {
          // The integer is cast without a range check, so a number the enum does not name is kept
          // as that raw value.
          accountType = (global::Protocols.AccountType) input.ReadEnum();
          break;
        }
        case 26: {
          password = input.ReadString();
          break;
        }
        case 34: {
          verifycode = input.ReadString();
          break;
        }
        case 42: {
          personID = input.ReadString();
          break;
        }
        case 50: {
          personName = input.ReadString();
          break;
        }
        case 58: {
          CDkey = input.ReadString();
          break;
        }
      }
    }
  }

}

/// <summary>
/// 注册账号返回
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class AckRegister : pb::IMessage<AckRegister> {
  /// <summary>
  /// Same parser pattern as the request; this reply carries a single error-code field.
  /// </summary>
  private static readonly pb::MessageParser<AckRegister> _parser = new pb::MessageParser<AckRegister>(() => new AckRegister());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<AckRegister> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Slot 12 in the descriptor's message list, directly after ReqRegister's slot 11.
    get { return global::Protocols.ProtoPreGameReflection.Descriptor.MessageTypes[12]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AckRegister() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AckRegister(AckRegister other) : this() {
    error_code_ = other.error_code_;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AckRegister Clone() {
    return new AckRegister(this);
  }

  /// <summary>Field number for the "error_code" field.</summary>
  public const int error_codeFieldNumber = 1;
  /// <summary>
  /// Zero is the AccountError default and is not sent, so a reply whose code is zero serialises to
  /// an empty body.
  /// </summary>
  private global::Protocols.AccountError error_code_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protocols.AccountError error_code {
    get { return error_code_; }
    set {
      error_code_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as AckRegister);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(AckRegister other) {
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
    int hash = 1;
    // With one field, the hash is 1 for the default code; otherwise it is 1 XOR the enum's hash.
    if (error_code != 0) hash ^= error_code.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (error_code != 0) {
      // Tag 8 is (1 << 3) | 0, field 1 as a varint.
      output.WriteRawTag(8);
      output.WriteEnum((int) error_code);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (error_code != 0) {
      // Enums are sized as int32 varints: a code from 1 to 127 takes 1 byte, so 2 bytes with the
      // tag, while a negative value would take 10.
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) error_code);
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(AckRegister other) {
    if (other == null) {
      return;
    }
    // A zero code in the source leaves this reply's code untouched.
    if (other.error_code != 0) {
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
        case 8: {
          // Same unchecked cast as in the request types, so an unnamed numeric code survives
          // decoding.
          error_code = (global::Protocols.AccountError) input.ReadEnum();
          break;
        }
      }
    }
  }

}

/// <summary>
/// 预登录账号
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ReqPreLogin : pb::IMessage<ReqPreLogin> {
  /// <summary>
  /// Shared parser; each parse starts from a new, empty ReqPreLogin.
  /// </summary>
  private static readonly pb::MessageParser<ReqPreLogin> _parser = new pb::MessageParser<ReqPreLogin>(() => new ReqPreLogin());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ReqPreLogin> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Slot 13 in the descriptor's message list; it must stay in step with that list's order.
    get { return global::Protocols.ProtoPreGameReflection.Descriptor.MessageTypes[13]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReqPreLogin() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReqPreLogin(ReqPreLogin other) : this() {
    // The first two fields use the same numbers and types as ReqRegister's account and
    // accountType, so both requests encode them with identical tags 10 and 16.
    account_ = other.account_;
    accountType_ = other.accountType_;
    model_ = other.model_;
    ip_ = other.ip_;
    Platform_ = other.Platform_;
    system_version_ = other.system_version_;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReqPreLogin Clone() {
    return new ReqPreLogin(this);
  }

  /// <summary>Field number for the "account" field.</summary>
  public const int accountFieldNumber = 1;
  private string account_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string account {
    get { return account_; }
    set {
      // Null is rejected here, as in every string setter, which keeps the Length checks below safe
      // to call.
      account_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "accountType" field.</summary>
  public const int accountTypeFieldNumber = 2;
  private global::Protocols.AccountType accountType_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protocols.AccountType accountType {
    get { return accountType_; }
    set {
      accountType_ = value;
    }
  }

  /// <summary>Field number for the "model" field.</summary>
  public const int modelFieldNumber = 3;
  private string model_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string model {
    get { return model_; }
    set {
      model_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "ip" field.</summary>
  public const int ipFieldNumber = 4;
  private string ip_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string ip {
    get { return ip_; }
    set {
      ip_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "Platform" field.</summary>
  public const int PlatformFieldNumber = 5;
  private string Platform_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Platform {
    get { return Platform_; }
    set {
      Platform_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "system_version" field.</summary>
  public const int system_versionFieldNumber = 6;
  private string system_version_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string system_version {
    get { return system_version_; }
    set {
      system_version_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ReqPreLogin);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ReqPreLogin other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // All six fields must match for equality; the enum compares by its underlying number.
    if (account != other.account) return false;
    if (accountType != other.accountType) return false;
    if (model != other.model) return false;
    if (ip != other.ip) return false;
    if (Platform != other.Platform) return false;
    if (system_version != other.system_version) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // Empty strings and a zero enum add nothing to the hash, matching their omission from the
    // wire.
    if (account.Length != 0) hash ^= account.GetHashCode();
    if (accountType != 0) hash ^= accountType.GetHashCode();
    if (model.Length != 0) hash ^= model.GetHashCode();
    if (ip.Length != 0) hash ^= ip.GetHashCode();
    if (Platform.Length != 0) hash ^= Platform.GetHashCode();
    if (system_version.Length != 0) hash ^= system_version.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields are written in ascending field number; the decoder's switch accepts them in any
    // order, but this order keeps output stable for a given message.
    if (account.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(account);
    }
    if (accountType != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) accountType);
    }
    if (model.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(model);
    }
    if (ip.Length != 0) {
      // Tag 34 is (4 << 3) | 2, so ip travels as field 4, length-delimited.
      output.WriteRawTag(34);
      output.WriteString(ip);
    }
    if (Platform.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(Platform);
    }
    if (system_version.Length != 0) {
      output.WriteRawTag(50);
      output.WriteString(system_version);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Example: model "X1" and Platform "pc" give (1+1+2) + (1+1+2) = 8 bytes, with every other
    // field at its default.
    int size = 0;
    if (account.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(account);
    }
    if (accountType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) accountType);
    }
    if (model.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(model);
    }
    if (ip.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ip);
    }
    if (Platform.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Platform);
    }
    if (system_version.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(system_version);
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ReqPreLogin other) {
    if (other == null) {
      return;
    }
    // Same set-but-never-clear merge rule as ReqRegister: empty or zero source fields are passed
    // over.
    if (other.account.Length != 0) {
      account = other.account;
    }
    if (other.accountType != 0) {
      accountType = other.accountType;
    }
    if (other.model.Length != 0) {
      model = other.model;
    }
    if (other.ip.Length != 0) {
      ip = other.ip;
    }
    if (other.Platform.Length != 0) {
      Platform = other.Platform;
    }
    if (other.system_version.Length != 0) {
      system_version = other.system_version;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // Loop ends when ReadTag returns 0 at the end of input; repeated tags overwrite earlier
    // values.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          input.SkipLastField();
          break;
        case 10: {
          account = input.ReadString();
          break;
        }
        case 16: {
          accountType = (global::Protocols.AccountType) input.ReadEnum();
          break;
        }
        case 26: {
          model = input.ReadString();
          break;
        }
        case 34: {
          ip = input.ReadString();
          break;
        }
        case 42: {
          Platform = input.ReadString();
          break;
        }
        case 50: {
          // Tag 50 is (6 << 3) | 2; field 6 is the last field this type reads.
          system_version = input.ReadString();
          break;
        }
      }
    }
  }

}

/// <summary>
/// 预登录返回
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class AckPreLogin : pb::IMessage<AckPreLogin> {
  /// <summary>
  /// Shared parser for the pre-login reply; its factory yields an empty instance for MergeFrom to
  /// fill.
  /// </summary>
  private static readonly pb::MessageParser<AckPreLogin> _parser = new pb::MessageParser<AckPreLogin>(() => new AckPreLogin());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<AckPreLogin> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Slot 14 in the descriptor's message list, the last of the four types here.
    get { return global::Protocols.ProtoPreGameReflection.Descriptor.MessageTypes[14]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AckPreLogin() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AckPreLogin(AckPreLogin other) : this() {
    // Five fields copied; the long and the enums are values and the strings are immutable, so the
    // copy shares no mutable state.
    error_code_ = other.error_code_;
    accountType_ = other.accountType_;
    salt_ = other.salt_;
    timestamp_ = other.timestamp_;
    guest_id_ = other.guest_id_;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AckPreLogin Clone() {
    return new AckPreLogin(this);
  }

  /// <summary>Field number for the "error_code" field.</summary>
  public const int error_codeFieldNumber = 1;
  /// <summary>
  /// LoginError is a different enum from AckRegister's AccountError, though both sit at field 1 and
  /// share tag 8.
  /// </summary>
  private global::Protocols.LoginError error_code_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protocols.LoginError error_code {
    get { return error_code_; }
    set {
      error_code_ = value;
    }
  }

  /// <summary>Field number for the "accountType" field.</summary>
  public const int accountTypeFieldNumber = 2;
  private global::Protocols.AccountType accountType_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protocols.AccountType accountType {
    get { return accountType_; }
    set {
      accountType_ = value;
    }
  }

  /// <summary>Field number for the "salt" field.</summary>
  public const int saltFieldNumber = 3;
  private string salt_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string salt {
    get { return salt_; }
    set {
      salt_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "timestamp" field.</summary>
  public const int timestampFieldNumber = 4;
  /// <summary>
  /// A plain long with no initialiser, so it starts at 0L, which counts as unset on the wire.
  /// </summary>
  private long timestamp_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long timestamp {
    get { return timestamp_; }
    set {
      // A value type needs no null check; any long, negative ones included, is stored as given.
      timestamp_ = value;
    }
  }

  /// <summary>Field number for the "guest_id" field.</summary>
  public const int guest_idFieldNumber = 5;
  private string guest_id_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string guest_id {
    get { return guest_id_; }
    set {
      guest_id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as AckPreLogin);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(AckPreLogin other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (error_code != other.error_code) return false;
    if (accountType != other.accountType) return false;
    if (salt != other.salt) return false;
    if (timestamp != other.timestamp) return false;
    if (guest_id != other.guest_id) return false;
    return true;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (error_code != 0) hash ^= error_code.GetHashCode();
    if (accountType != 0) hash ^= accountType.GetHashCode();
    if (salt.Length != 0) hash ^= salt.GetHashCode();
    // The timestamp contributes through long.GetHashCode, which folds its upper and lower 32 bits
    // together before the XOR.
    if (timestamp != 0L) hash ^= timestamp.GetHashCode();
    if (guest_id.Length != 0) hash ^= guest_id.GetHashCode();
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (error_code != 0) {
      output.WriteRawTag(8);
      output.WriteEnum((int) error_code);
    }
    if (accountType != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) accountType);
    }
    if (salt.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(salt);
    }
    if (timestamp != 0L) {
      // Tag 32 is (4 << 3) | 0, field 4 as a varint; WriteInt64 uses plain varint rather than
      // zigzag, so a negative timestamp costs 10 bytes.
      output.WriteRawTag(32);
      output.WriteInt64(timestamp);
    }
    if (guest_id.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(guest_id);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (error_code != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) error_code);
    }
    if (accountType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) accountType);
    }
    if (salt.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(salt);
    }
    if (timestamp != 0L) {
      // Example: timestamp 1000 is at least 128 and below 16384, so it needs 2 varint bytes, and
      // the field adds 3 bytes with its tag.
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(timestamp);
    }
    if (guest_id.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(guest_id);
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(AckPreLogin other) {
    if (other == null) {
      return;
    }
    if (other.error_code != 0) {
      error_code = other.error_code;
    }
    if (other.accountType != 0) {
      accountType = other.accountType;
    }
    if (other.salt.Length != 0) {
      salt = other.salt;
    }
    // A zero timestamp in the source looks the same as an absent one and is not copied.
    if (other.timestamp != 0L) {
      timestamp = other.timestamp;
    }
    if (other.guest_id.Length != 0) {
      guest_id = other.guest_id;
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
          error_code = (global::Protocols.LoginError) input.ReadEnum();
          break;
        }
        case 16: {
          accountType = (global::Protocols.AccountType) input.ReadEnum();
          break;
        }
        case 26: {
          salt = input.ReadString();
          break;
        }
        case 32: {
          // ReadInt64 turns the varint back into a signed long, reversing WriteInt64.
          timestamp = input.ReadInt64();
          break;
        }
        case 42: {
          // Tag 42 is (5 << 3) | 2, so guest_id arrives as field 5, length-delimited, and
          // ReadString decodes it as UTF-8.
          guest_id = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
