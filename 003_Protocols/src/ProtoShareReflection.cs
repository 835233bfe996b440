#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Protocols {

  /// <summary>Holder for reflection information generated from ProtoShare.proto</summary>
  public static class ProtoShareReflection {

    #region Descriptor
    /// <summary>File descriptor for ProtoShare.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached field. Any static member access runs the static constructor first, so
      // callers never see it unset. The one exception is when that constructor threw: then this
      // access raises TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only in the static constructor below and exposed read-only, so all callers share one
    /// FileDescriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this at most once, before the first access to Descriptor, and blocks other
    /// threads that touch the type meanwhile, so the descriptor is built lazily with no extra
    /// locking. Any exception here leaves the class unusable for the rest of the app domain,
    /// whether from malformed base64 or from a descriptor that fails to build: every later access
    /// rethrows TypeInitializationException.
    /// </summary>
    static ProtoShareReflection() {
      // string.Concat joins the chunks with no separator, so where one chunk ends carries no
      // meaning. Only the joined text must be valid base64 (length a multiple of 4, '=' padding
      // only at the end), or Convert.FromBase64String throws FormatException. The bytes are the
      // serialized descriptor form that FromGeneratedCode expects, and any edit to them must stay
      // consistent with the CLR types and field lists given below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChBQcm90b1NoYXJlLnByb3RvEglQcm90b2NvbHMi5gIKClBsYXllckluZm8S",
            "CgoCaWQYASABKAMSDAoEbmFtZRgCIAEoCRILCgNzZXgYAyABKAUSDgoGYXZh",
            "dGFyGAQgASgJEg0KBWxldmVsGAUgASgFEhIKCmV4cGVyaWVuY2UYBiABKAUS",
            "EgoKdmVoaWNsZV9pZBgHIAEoCRIVCg12ZWhpY2xlX2luZGV4GAggASgFEhIK",
            "CnZlaGljbGVfbnIYCSABKAUSEAoIcGFpbnRfaWQYCiABKAkSEwoLcGFpbnRf",
            "Y29sb3IYDCABKAkSEAoIbWVkYWxfbnIYDSABKAUSEgoKY2FtcGFpZ25OchgO",
            "IAEoBRIRCglwbGF5X3RpbWUYDyABKAUSEAoIYWZrX3RpbWUYECABKAMSJQoF",
            "c3RhdGUYESABKA4yFi5Qcm90b2NvbHMuUGxheWVyU3RhdGUSFQoNdGVhbVZp",
            "Y3RvcnlOchgSIAEoBRIPCgdmaXJzdE5yGBMgASgFIqgBCgpQbGF5ZXJEYXRh",
            "EgwKBGdvbGQYASABKAUSDwoHZGlhbW9uZBgCIAEoBRITCgtyZW5hbWVfdGlt",
            "ZRgDIAEoAxINCgVmbGFncxgEIAEoAxIUCgxmaXJzdFdpblRpbWUYBSABKAMS",
            "FAoMbWF0Y2hfd2VpZ2h0GAYgASgFEhQKDGVtb2ppc191c2luZxgHIAEoCRIV",
            "Cg1maWdodHNPZlRhZGF5GAggASgFIpoEChBQbGF5ZXJEZXRhaWxEYXRhEioK",
            "C2F2YXRhcl9saXN0GAEgAygLMhUuUHJvdG9jb2xzLkF2YXRhckRhdGESKAoK",
            "ZW1vamlfbGlzdBgCIAMoCzIULlByb3RvY29scy5FbW9qaURhdGESKAoKc2Nv",
            "cmVfbGlzdBgDIAMoCzIULlByb3RvY29scy5TY29yZURhdGESLAoMdmVoaWNs",
            "ZV9saXN0GAQgAygLMhYuUHJvdG9jb2xzLlZlaGljbGVEYXRhEigKCm1lZGFs",
            "X2xpc3QYBSADKAsyFC5Qcm90b2NvbHMuTWVkYWxEYXRhEi4KDWNhbXBhaWdu",
            "X2xpc3QYBiADKAsyFy5Qcm90b2NvbHMuQ2FtcGFpZ25EYXRhEioKC2ZyaWVu",
            "ZF9saXN0GAcgAygLMhUuUHJvdG9jb2xzLkZyaWVuZERhdGESKgoLcmVjZW50",
            "X2xpc3QYCCADKAsyFS5Qcm90b2NvbHMuRnJpZW5kRGF0YRIyChNmcmllbmRf",
            "cmVxdWVzdF9saXN0GAogAygLMhUuUHJvdG9jb2xzLkZyaWVuZERhdGESEgoK",
            "Ym94SURfTGlzdBgLIAMoCRIsCgx3aW5nbWFuX0xpc3QYDCADKAsyFi5Qcm90",
            "b2NvbHMuV2luZ21hbkRhdGESMAoOcmFua0F3YXJkX2xpc3QYDSADKAsyGC5Q",
            "cm90b2NvbHMuUmFua0F3YXJkRGF0YSK6AQoKRnJpZW5kRGF0YRIjCgRpbmZv",
            "GAEgASgLMhUuUHJvdG9jb2xzLlBsYXllckluZm8SDwoHYWRkVGltZRgCIAEo",
            "AxItCg9zY29yZURhdGFPZldlZWsYAyABKAsyFC5Qcm90b2NvbHMuU2NvcmVE",
            "YXRhEi8KEXNjb3JlRGF0YU9mU2Vhc29uGAQgASgLMhQuUHJvdG9jb2xzLlNj",
            "b3JlRGF0YRIWCg51cGRhdGVSYW5rVGltZRgFIAEoAyKsAQoOUmFua0xpc3RT",
            "a2V0Y2gSKAoIdG9wTkxpc3QYASADKAsyFi5Qcm90b2NvbHMuVG9wUmFua0lu",
            "Zm8SPQoKc2NvcmVPZlBDVBgCIAMoCzIpLlByb3RvY29scy5SYW5rTGlzdFNr",
            "ZXRjaC5TY29yZU9mUENURW50cnkaMQoPU2NvcmVPZlBDVEVudHJ5EgsKA2tl",
            "eRgBIAEoBRINCgV2YWx1ZRgCIAEoBToCOAEiOwoMU2NvcmVIaXN0b3J5EgwK",
            "BHRpbWUYASABKAkSDQoFc2NvcmUYAiABKAUSDgoGcmF0aW5nGAMgASgFIqYC",
            "CglTY29yZURhdGESKgoLc2NvcmVfY3ljbGUYASABKA4yFS5Qcm90b2NvbHMu",
            "U2NvcmVDeWNsZRIoCghzdWJfbW9kZRgCIAEoDjIWLlByb3RvY29scy5HYW1l",
            "U3ViTW9kZRIRCgliYXR0bGVfbnIYAyABKAUSDQoFc2NvcmUYBCABKAUSEQoJ",
            "cGxheV90aW1lGAYgASgFEhgKEHNjb3JlUm91bmRQZXJEYXkYByABKAUSHAoU",
            "c2NvcmVSb3VuZFBlckRheVVzZWQYCCABKAUSDgoGcmF0aW5nGAogASgFEigK",
            "B2hpc3RvcnkYCyADKAsyFy5Qcm90b2NvbHMuU2NvcmVIaXN0b3J5Eg4KBnNl",
            "YXNvbhgMIAEoBRIMCgR3ZWVrGA0gASgFIlwKCVBhaW50RGF0YRIKCgJpZBgB",
            "IAEoCRIVCg1jdXJyZW50X2NvbG9yGAIgASgJEhUKDXBlcnNldF9jb2xvcjAY",
            "AyABKAkSFQoNcGVyc2V0X2NvbG9yMRgEIAEoCSKQAQoLVmVoaWNsZURhdGES",
            "CgoCaWQYASABKAkSDgoGdXNhYmxlGAIgASgIEhMKC2V4cGlyZV90aW1lGAMg",
            "ASgDEhMKC3BhaW50X2luZGV4GAQgASgFEigKCnBhaW50X2xpc3QYBSADKAsy",
            "FC5Qcm90b2NvbHMuUGFpbnREYXRhEhEKCXdpbmdtYW5JRBgGIAEoCSIZCgtX",
            "aW5nbWFuRGF0YRIKCgJpZBgBIAEoCSIYCgpBdmF0YXJEYXRhEgoKAmlkGAEg",
            "ASgJIhcKCUVtb2ppRGF0YRIKCgJpZBgBIAEoCSIrCg1SYW5rQXdhcmREYXRh",
            "EgoKAmlkGAEgASgJEg4KBnJhdGluZxgCIAEoBSI9CglNZWRhbERhdGESCgoC",
            "aWQYASABKAkSEgoKYXdhcmRfdGltZRgCIAEoAxIQCghyZWNlaXZlZBgDIAEo",
            "CCJuCgxDYW1wYWlnbkRhdGESCgoCaWQYASABKAkSEwoLYmFzaWNfc3RhcnMY",
            "AiABKAUSFAoMZXh0cmFfc3RhcnMxGAMgASgFEhQKDGV4dHJhX3N0YXJzMhgE",
            "IAEoBRIRCglwbGF5X3RpbWUYBSABKAUiWQoNTnRmUGxheWVySW5mbxIjCgRp",
            "bmZvGAEgASgLMhUuUHJvdG9jb2xzLlBsYXllckluZm8SIwoEZGF0YRgCIAEo",
            "CzIVLlByb3RvY29scy5QbGF5ZXJEYXRhIjYKDk50ZlZlaGljbGVMaXN0EiQK",
            "BGxpc3QYASADKAsyFi5Qcm90b2NvbHMuVmVoaWNsZURhdGEiNAoNTnRmQXZh",
            "dGFyTGlzdBIjCgRsaXN0GAEgAygLMhUuUHJvdG9jb2xzLkF2YXRhckRhdGEi",
            "MgoMTnRmRW1vamlMaXN0EiIKBGxpc3QYASADKAsyFC5Qcm90b2NvbHMuRW1v",
            "amlEYXRhIhwKDU50ZkVtb2ppVXNpbmcSCwoDaWRzGAEgASgJIjIKDE50ZlNj",
            "b3JlTGlzdBIiCgRsaXN0GAEgAygLMhQuUHJvdG9jb2xzLlNjb3JlRGF0YSIy",
            "CgxOdGZNZWRhbExpc3QSIgoEbGlzdBgBIAMoCzIULlByb3RvY29scy5NZWRh",
            "bERhdGEiOAoPTnRmQ2FtcGFpZ25MaXN0EiUKBGxpc3QYASADKAsyFy5Qcm90",
            "b2NvbHMuQ2FtcGFpZ25EYXRhIhoKCk50ZkJveExpc3QSDAoEbGlzdBgBIAMo",
            "CSI2Cg5OdGZXaW5nbWFuTGlzdBIkCgRsaXN0GAEgAygLMhYuUHJvdG9jb2xz",
            "LldpbmdtYW5EYXRhIjoKEE50ZlJhbmtBd2FyZExpc3QSJgoEbGlzdBgBIAMo",
            "CzIYLlByb3RvY29scy5SYW5rQXdhcmREYXRhIk4KDVJlcUNyZWF0ZVJvbGUS",
            "DAoEbmFtZRgBIAEoCRILCgNzZXgYAiABKAUSDgoGYXZhdGFyGAMgASgJEhIK",
            "CnZlaGljbGVfaWQYBCABKAkiUQoNQWNrQ3JlYXRlUm9sZRIqCgplcnJvcl9j",
            "b2RlGAEgASgOMhYuUHJvdG9jb2xzLlJlbmFtZUVycm9yEhQKDGVycm9yX3Jl",
            "c3VsdBgCIAEoCSIvCg9SZXFBY2tIZWFydEJlYXQSDQoFY3RpbWUYASABKAMS",
            "DQoFc3RpbWUYAiABKAMiKgoOUmVxQWNrR3VpZGFuY2USGAoQZ3VpZGFuY2Vf",
            "Zmluc2hlZBgBIAEoCCIbCg1SZXFQbGF5ZXJJbmZvEgoKAmlkGAEgASgDIooB",
            "Cg1BY2tQbGF5ZXJJbmZvEioKC3BsYXllcl9pbmZvGAEgASgLMhUuUHJvdG9j",
            "b2xzLlBsYXllckluZm8SKAoKc2NvcmVfbGlzdBgCIAMoCzIULlByb3RvY29s",
            "cy5TY29yZURhdGESFAoMQ2FtcGFpZ25UaW1lGAMgASgFEg0KBXN0YXJzGAQg",
            "ASgFIj0KDVJlcUZyaWVuZExpc3QSLAoJbGlzdF90eXBlGAEgASgOMhkuUHJv",
            "dG9jb2xzLkZyaWVuZExpc3RUeXBlImkKDUFja0ZyaWVuZExpc3QSLAoJbGlz",
            "dF90eXBlGAEgASgOMhkuUHJvdG9jb2xzLkZyaWVuZExpc3RUeXBlEioKC2Zy",
            "aWVuZF9saXN0GAIgAygLMhUuUHJvdG9jb2xzLkZyaWVuZERhdGEiTQoQUmVx",
            "UHJvY2Vzc0ZyaWVuZBIKCgJpZBgBIAEoAxItCglvcGVyYXRpb24YAiABKA4y",
            "Gi5Qcm90b2NvbHMuRnJpZW5kT3BlcmF0aW9uIj4KEEFja1Byb2Nlc3NGcmll",
            "bmQSKgoKZXJyb3JfY29kZRgBIAEoDjIWLlByb3RvY29scy5GcmllbmRFcnJv",
            "ciItCgdSZXFDaGF0EhEKCXBsYXllcl9pZBgBIAEoAxIPCgdtZXNzYWdlGAIg",
            "ASgJIhoKB0Fja0NoYXQSDwoHc3VjY2VzcxgBIAEoCCKtAQoNTnRmRnJpZW5k",
            "TmV3cxIRCglwbGF5ZXJfaWQYASABKAMSDAoEbmFtZRgCIAEoCRIjCgRuZXdz",
            "GAMgASgOMhUuUHJvdG9jb2xzLkZyaWVuZE5ld3MSNAoQZnJpZW5kX29wZXJh",
            "dGlvbhgEIAEoDjIaLlByb3RvY29scy5GcmllbmRPcGVyYXRpb24SDwoHbWVz",
            "c2FnZRgFIAEoCRIPCgd0ZWFtX2lkGAYgASgDIlwKC1RvcFJhbmtJbmZvEioK",
            "C3BsYXllcl9pbmZvGAEgASgLMhUuUHJvdG9jb2xzLlBsYXllckluZm8SDQoF",
            "c2NvcmUYAiABKAUSEgoKdXBkYXRlVGltZRgDIAEoAyJhCgpSZXFUb3BSYW5r",
            "EikKCXJhbmtfdHlwZRgBIAEoDjIWLlByb3RvY29scy5HYW1lU3ViTW9kZRIo",
            "CglzY29yZVR5cGUYAiABKA4yFS5Qcm90b2NvbHMuU2NvcmVDeWNsZSJdCgpB",
            "Y2tUb3BSYW5rEikKCXJhbmtfdHlwZRgBIAEoDjIWLlByb3RvY29scy5HYW1l",
            "U3ViTW9kZRIkCgRsaXN0GAIgAygLMhYuUHJvdG9jb2xzLlRvcFJhbmtJbmZv",
            "Ir4BCgpSZXFCdXlJdGVtEg8KB3Nob3BfaWQYASABKAkSIQoEdHlwZRgCIAEo",
            "DjITLlByb3RvY29scy5JdGVtVHlwZRIsCgxpdGVtX3BhY2thZ2UYAyABKA4y",
            "Fi5Qcm90b2NvbHMuSXRlbVBhY2thZ2USEgoKZ29sZF9wcmljZRgEIAEoBRIV",
            "Cg1kaWFtb25kX3ByaWNlGAUgASgFEhYKDmN1cnJlbmN5X3ByaWNlGAYgASgF",
            "EgsKA251bRgHIAEoBSKOAQoKQWNrQnV5SXRlbRIoCgplcnJvcl9jb2RlGAEg",
            "ASgOMhQuUHJvdG9jb2xzLkl0ZW1FcnJvchIPCgdzaG9wX2lkGAIgASgJEiYK",
            "CWl0ZW1fdHlwZRgDIAEoDjITLlByb3RvY29scy5JdGVtVHlwZRIMCgRnb2xk",
            "GAQgASgFEg8KB2RpYW1vbmQYBSABKAUiIQoMUmVxU2V0RW1vamlzEhEKCWVt",
            "b2ppX2lkcxgBIAEoCSI4CgxBY2tTZXRFbW9qaXMSKAoKZXJyb3JfY29kZRgB",
            "IAEoDjIULlByb3RvY29scy5JdGVtRXJyb3IiPQoQUmVxU2VsZWN0VmVoaWNs",
            "ZRISCgp2ZWhpY2xlX2lkGAEgASgJEhUKDXZlaGljbGVfaW5kZXgYAiABKAUi",
            "PAoQQWNrU2VsZWN0VmVoaWNsZRIoCgplcnJvcl9jb2RlGAEgASgOMhQuUHJv",
            "dG9jb2xzLkl0ZW1FcnJvciJ9ChJSZXFTZXRWZWhpY2xlUGFpbnQSEgoKdmVo",
            "aWNsZV9pZBgBIAEoCRIVCg12ZWhpY2xlX2luZGV4GAIgASgFEicKCXBhaW50",
            "RGF0YRgDIAEoCzIULlByb3RvY29scy5QYWludERhdGESEwoLcGFpbnRfaW5k",
            "ZXgYBCABKAUiPgoSQWNrU2V0VmVoaWNsZVBhaW50EigKCmVycm9yX2NvZGUY",
            "ASABKA4yFC5Qcm90b2NvbHMuSXRlbUVycm9yIjMKE1JlcUNoYW5nZU5pY2tB",
            "dmF0YXISDAoEbmFtZRgBIAEoCRIOCgZhdmF0YXIYAiABKAkiVwoTQWNrQ2hh",
            "bmdlTmlja0F2YXRhchIqCgplcnJvcl9jb2RlGAEgASgOMhYuUHJvdG9jb2xz",
            "LlJlbmFtZUVycm9yEhQKDGVycm9yX3Jlc3VsdBgCIAEoCSJOCg1SZXFTZXRX",
            "aW5nbWFuEhIKCnZlaGljbGVfaWQYASABKAkSFQoNdmVoaWNsZV9pbmRleBgC",
            "IAEoBRISCgp3aW5nbWFuX2lkGAMgASgJIjkKDUFja1NldFdpbmdtYW4SKAoK",
            "ZXJyb3JfY29kZRgBIAEoDjIULlByb3RvY29scy5JdGVtRXJyb3IiQQoJQXdh",
            "cmRJdGVtEg8KB2l0ZW1faWQYASABKAkSEAoIaXRlbV9udW0YAiABKAUSEQoJ",
            "dHJpYWxUaW1lGAMgASgJIh8KC1JlcUdldEF3YXJkEhAKCGF3YXJkX2lkGAEg",
            "ASgJIoABCgtBY2tHZXRBd2FyZBIoCgplcnJvcl9jb2RlGAEgASgOMhQuUHJv",
            "dG9jb2xzLkl0ZW1FcnJvchIoCgphd2FyZF9saXN0GAIgAygLMhQuUHJvdG9j",
            "b2xzLkF3YXJkSXRlbRIMCgRnb2xkGAMgASgFEg8KB2RpYW1vbmQYBCABKAUi",
            "JAoQUmVxR2V0TWVkYWxBd2FyZBIQCghtZWRhbF9pZBgBIAEoCSI8ChBBY2tH",
            "ZXRNZWRhbEF3YXJkEigKCmVycm9yX2NvZGUYASABKA4yFC5Qcm90b2NvbHMu",
            "SXRlbUVycm9yIjEKC050Zk5ld01lZGFsEhAKCHBsYXllcklEGAEgASgDEhAK",
            "CG1lZGFsX2lkGAIgASgJIiMKD050ZkdldFJhbmtBd2FyZBIQCghjb25maWdJ",
            "RBgBIAEoCSIuCgxSZXFPcmRlckZvcm0SDgoGc2hvcElEGAEgASgJEg4KBml0",
            "ZW1JRBgCIAEoCSJvCgxBY2tPcmRlckZvcm0SGgoSb3JkZXJGb3JtSURfY2xp",
            "ZW50GAEgASgJEjUKEHRyYW5zYWN0aW9uU3RhdGUYAiABKA4yGy5Qcm90b2Nv",
            "bHMuVHJhbnNhY3Rpb25TdGF0ZRIMCgRzYWZlGAMgASgIIpABChRSZXFWYWxp",
            "ZGF0aW5nUmVjZWlwdBIaChJvcmRlckZvcm1JRF9jbGllbnQYASABKAkSMwoP",
            "cGF5bWVudFBsYXRmb3JtGAIgASgOMhouUHJvdG9jb2xzLlBheW1lbnRQbGF0",
            "Zm9ybRITCgtyZWNlaXB0RGF0YRgDIAEoCRISCgplcnJvcl9jb2RlGAQgASgJ",
            "Ik0KFEFja1ZhbGlkYXRpbmdSZWNlaXB0EjUKEHRyYW5zYWN0aW9uU3RhdGUY",
            "ASABKA4yGy5Qcm90b2NvbHMuVHJhbnNhY3Rpb25TdGF0ZSpBCgtQbGF5ZXJG",
            "bGFncxIICgROb25lEAASEwoPSW50cm9BbmltUGxheWVkEAESEwoPR3VpZGFu",
            "Y2VGaW5zaGVkEAIqawoLUGxheWVyU3RhdGUSCwoHT2ZmbGluZRAAEgsKB1Bl",
            "bmRpbmcQARIKCgZPbmxpbmUQAhIKCgZJblRlYW0QAxIMCghNYXRjaGluZxAE",
            "Eg0KCVB2cEdhbWluZxAFEg0KCVB2ZUdhbWluZxAGKjkKCEdhbWVNb2RlEg4K",
            "ClNpbmdsZUdhbWUQABINCglNdWx0aUdhbWUQARIOCgpDdXN0b21HYW1lEAIq",
            "xAEKC0dhbWVTdWJNb2RlEhIKDkluZGl2aWR1YWxNb2RlEAASDAoIVGVhbU1v",
            "ZGUQARINCglBcmVuYU1vZGUQAhIPCgtTcGVlZFVwTW9kZRADEhAKDEtub2Nr",
            "T3V0TW9kZRAEEg8KC1Bpb25lZXJNb2RlEAUSDgoKSW1wYWN0TW9kZRAGEg8K",
            "C0Fzc2F1bHRNb2RlEAcSEAoMR3VpZGFuY2VNb2RlEAgSDwoLRW5kbGVzc01v",
            "ZGUQChIMCghCb3NzTW9kZRALKiwKClNjb3JlQ3ljbGUSDwoLU2NvcmVTZWFz",
            "b24QABINCglTY29yZVdlZWsQASphCglNZWRhbFR5cGUSCQoFRW1wdHkQABIK",
            "CgZDb21tb24QARIHCgNQVkUQAhIKCgZGaW5pc2gQBBIICgRLaWxsEAgSCQoF",
            "U2tpbGwQEBIJCgVUcmljaxAgEggKBEJ1ZmYQQCqDAQoLRnJpZW5kRXJyb3IS",
            "EgoOU3VjY2Vzc19GcmllbmQQABIXChNTZWxmRnJpZW5kTGlzdF9GdWxsEAES",
            "GQoVVGFyZ2V0RnJpZW5kTGlzdF9GdWxsEAISEAoMRnJpZW5kX0V4aXN0EAMS",
            "GgoWSW52YWxpZEFyZ3VtZW50X0ZyaWVuZBAEKk0KDkZyaWVuZExpc3RUeXBl",
            "Eg8KC0ZyaWVuZF9MaXN0EAASFAoQRnJpZW5kX0FwcGx5TGlzdBABEhQKEEZy",
            "aWVuZF9NYXRjaExpc3QQAipUCg9GcmllbmRPcGVyYXRpb24SDgoKTmV3UmVx",
            "dWVzdBAAEhAKDEFjY2VwdFJlcXVzdBABEhEKDVJlZnVzZVJlcXVlc3QQAhIM",
            "CghVbmZyaWVuZBADKkcKCkZyaWVuZE5ld3MSEAoMRnJpZW5kQ2hhbmdlEAAS",
            "DQoJT25saW5lTm93EAESCAoEQ2hhdBACEg4KCkludml0ZUdhbWUQAypRCghJ",
            "dGVtVHlwZRILCgdEaWFtb25kEAASCAoER29sZBABEgsKB1ZlaGljbGUQAhIJ",
            "CgVQYWludBADEgkKBUVtb2ppEAQSCwoHV2luZ21hbhAFKoUBCglJdGVtRXJy",
            "b3ISCwoHU3VjY2VzcxAAEg0KCUludmFsaWRJRBABEhMKD0ludmFsaWRBcmd1",
            "bWVudBACEhEKDUxhY2tPZkRpYW1vbmQQAxIOCgpMYWNrT2ZHb2xkEAQSEQoN",
            "UGFja2FnZUlzRnVsbBAFEhEKDVByaWNlTm90TWF0Y2gQBiouCgtJdGVtUGFj",
            "a2FnZRIKCgZTaW5nbGUQABIJCgVUcmlhbBABEggKBFN1aXQQAipYCgtSZW5h",
            "bWVFcnJvchILCgdTdWNjZWVkEAASDwoLSWxsZWdhbE5hbWUQARIOCgpOb25l",
            "QXZhdGFyEAISDAoITm9uZVRpbWUQAxINCglSb2xlRXhpc3QQBCqeAQoQVHJh",
            "bnNhY3Rpb25TdGF0ZRIXChNTdWNjZXNzX3RyYW5zYWN0aW9uEAASEwoPTmV3",
            "X3RyYW5zYWN0aW9uEAESFgoSQ2FuY2VsX3RyYW5zYWN0aW9uEAISFAoQRmFp",
            "bF90cmFuc2FjdGlvbhADEhMKD09sZF90cmFuc2FjdGlvbhAEEhkKFVBhcmFt",
            "ZXRlcl90cmFuc2FjdGlvbhAFKkIKD1BheW1lbnRQbGF0Zm9ybRIJCgVBcHBs",
            "ZRAAEgoKBkdvb2dsZRABEgwKCFpoaUZ1QmFvEAISCgoGV2VpWGluEANiBnBy",
            "b3RvMw=="));
      // The empty dependency array means the descriptor imports no other file, so every type its
      // fields name must be defined in these same bytes or building fails. The 16 enum types and
      // the message entries are matched to the descriptor's top-level enums and messages by
      // position, and each string array to that message's fields by position, so reordering or
      // dropping an entry misaligns them. Each Parser lets reflection-based code parse that
      // message. Trailing nulls mean no oneofs, nested enums or nested CLR types; RankListSketch's
      // { null } fills the slot of its one nested type, which has no class.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Protocols.PlayerFlags), typeof(global::Protocols.PlayerState), typeof(global::Protocols.GameMode), typeof(global::Protocols.GameSubMode), typeof(global::Protocols.ScoreCycle), typeof(global::Protocols.MedalType), typeof(global::Protocols.FriendError), typeof(global::Protocols.FriendListType), typeof(global::Protocols.FriendOperation), typeof(global::Protocols.FriendNews), typeof(global::Protocols.ItemType), typeof(global::Protocols.ItemError), typeof(global::Protocols.ItemPackage), typeof(global::Protocols.RenameError), typeof(global::Protocols.TransactionState), typeof(global::Protocols.PaymentPlatform), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.PlayerInfo), global::Protocols.PlayerInfo.Parser, new[]{ "id", "name", "sex", "avatar", "level", "experience", "vehicle_id", "vehicle_index", "vehicle_nr", "paint_id", "paint_color", "medal_nr", "campaignNr", "play_time", "afk_time", "state", "teamVictoryNr", "firstNr" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.PlayerData), global::Protocols.PlayerData.Parser, new[]{ "gold", "diamond", "rename_time", "flags", "firstWinTime", "match_weight", "emojis_using", "fightsOfTaday" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.PlayerDetailData), global::Protocols.PlayerDetailData.Parser, new[]{ "avatar_list", "emoji_list", "score_list", "vehicle_list", "medal_list", "campaign_list", "friend_list", "recent_list", "friend_request_list", "boxID_List", "wingman_List", "rankAward_list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.FriendData), global::Protocols.FriendData.Parser, new[]{ "info", "addTime", "scoreDataOfWeek", "scoreDataOfSeason", "updateRankTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.RankListSketch), global::Protocols.RankListSketch.Parser, new[]{ "topNList", "scoreOfPCT" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ScoreHistory), global::Protocols.ScoreHistory.Parser, new[]{ "time", "score", "rating" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ScoreData), global::Protocols.ScoreData.Parser, new[]{ "score_cycle", "sub_mode", "battle_nr", "score", "play_time", "scoreRoundPerDay", "scoreRoundPerDayUsed", "rating", "history", "season", "week" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.PaintData), global::Protocols.PaintData.Parser, new[]{ "id", "current_color", "perset_color0", "perset_color1" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.VehicleData), global::Protocols.VehicleData.Parser, new[]{ "id", "usable", "expire_time", "paint_index", "paint_list", "wingmanID" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.WingmanData), global::Protocols.WingmanData.Parser, new[]{ "id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AvatarData), global::Protocols.AvatarData.Parser, new[]{ "id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.EmojiData), global::Protocols.EmojiData.Parser, new[]{ "id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.RankAwardData), global::Protocols.RankAwardData.Parser, new[]{ "id", "rating" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.MedalData), global::Protocols.MedalData.Parser, new[]{ "id", "award_time", "received" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.CampaignData), global::Protocols.CampaignData.Parser, new[]{ "id", "basic_stars", "extra_stars1", "extra_stars2", "play_time" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfPlayerInfo), global::Protocols.NtfPlayerInfo.Parser, new[]{ "info", "data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfVehicleList), global::Protocols.NtfVehicleList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfAvatarList), global::Protocols.NtfAvatarList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfEmojiList), global::Protocols.NtfEmojiList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfEmojiUsing), global::Protocols.NtfEmojiUsing.Parser, new[]{ "ids" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfScoreList), global::Protocols.NtfScoreList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfMedalList), global::Protocols.NtfMedalList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfCampaignList), global::Protocols.NtfCampaignList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfBoxList), global::Protocols.NtfBoxList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfWingmanList), global::Protocols.NtfWingmanList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfRankAwardList), global::Protocols.NtfRankAwardList.Parser, new[]{ "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqCreateRole), global::Protocols.ReqCreateRole.Parser, new[]{ "name", "sex", "avatar", "vehicle_id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckCreateRole), global::Protocols.AckCreateRole.Parser, new[]{ "error_code", "error_result" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqAckHeartBeat), global::Protocols.ReqAckHeartBeat.Parser, new[]{ "ctime", "stime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqAckGuidance), global::Protocols.ReqAckGuidance.Parser, new[]{ "guidance_finshed" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqPlayerInfo), global::Protocols.ReqPlayerInfo.Parser, new[]{ "id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckPlayerInfo), global::Protocols.AckPlayerInfo.Parser, new[]{ "player_info", "score_list", "CampaignTime", "stars" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqFriendList), global::Protocols.ReqFriendList.Parser, new[]{ "list_type" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckFriendList), global::Protocols.AckFriendList.Parser, new[]{ "list_type", "friend_list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqProcessFriend), global::Protocols.ReqProcessFriend.Parser, new[]{ "id", "operation" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckProcessFriend), global::Protocols.AckProcessFriend.Parser, new[]{ "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqChat), global::Protocols.ReqChat.Parser, new[]{ "player_id", "message" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckChat), global::Protocols.AckChat.Parser, new[]{ "success" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfFriendNews), global::Protocols.NtfFriendNews.Parser, new[]{ "player_id", "name", "news", "friend_operation", "message", "team_id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.TopRankInfo), global::Protocols.TopRankInfo.Parser, new[]{ "player_info", "score", "updateTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqTopRank), global::Protocols.ReqTopRank.Parser, new[]{ "rank_type", "scoreType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckTopRank), global::Protocols.AckTopRank.Parser, new[]{ "rank_type", "list" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqBuyItem), global::Protocols.ReqBuyItem.Parser, new[]{ "shop_id", "type", "item_package", "gold_price", "diamond_price", "currency_price", "num" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckBuyItem), global::Protocols.AckBuyItem.Parser, new[]{ "error_code", "shop_id", "item_type", "gold", "diamond" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqSetEmojis), global::Protocols.ReqSetEmojis.Parser, new[]{ "emoji_ids" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckSetEmojis), global::Protocols.AckSetEmojis.Parser, new[]{ "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqSelectVehicle), global::Protocols.ReqSelectVehicle.Parser, new[]{ "vehicle_id", "vehicle_index" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckSelectVehicle), global::Protocols.AckSelectVehicle.Parser, new[]{ "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqSetVehiclePaint), global::Protocols.ReqSetVehiclePaint.Parser, new[]{ "vehicle_id", "vehicle_index", "paintData", "paint_index" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckSetVehiclePaint), global::Protocols.AckSetVehiclePaint.Parser, new[]{ "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqChangeNickAvatar), global::Protocols.ReqChangeNickAvatar.Parser, new[]{ "name", "avatar" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckChangeNickAvatar), global::Protocols.AckChangeNickAvatar.Parser, new[]{ "error_code", "error_result" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqSetWingman), global::Protocols.ReqSetWingman.Parser, new[]{ "vehicle_id", "vehicle_index", "wingman_id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckSetWingman), global::Protocols.AckSetWingman.Parser, new[]{ "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AwardItem), global::Protocols.AwardItem.Parser, new[]{ "item_id", "item_num", "trialTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqGetAward), global::Protocols.ReqGetAward.Parser, new[]{ "award_id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckGetAward), global::Protocols.AckGetAward.Parser, new[]{ "error_code", "award_list", "gold", "diamond" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqGetMedalAward), global::Protocols.ReqGetMedalAward.Parser, new[]{ "medal_id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckGetMedalAward), global::Protocols.AckGetMedalAward.Parser, new[]{ "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfNewMedal), global::Protocols.NtfNewMedal.Parser, new[]{ "playerID", "medal_id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.NtfGetRankAward), global::Protocols.NtfGetRankAward.Parser, new[]{ "configID" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqOrderForm), global::Protocols.ReqOrderForm.Parser, new[]{ "shopID", "itemID" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckOrderForm), global::Protocols.AckOrderForm.Parser, new[]{ "orderFormID_client", "transactionState", "safe" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.ReqValidatingReceipt), global::Protocols.ReqValidatingReceipt.Parser, new[]{ "orderFormID_client", "paymentPlatform", "receiptData", "error_code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protocols.AckValidatingReceipt), global::Protocols.AckValidatingReceipt.Parser, new[]{ "transactionState" }, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
