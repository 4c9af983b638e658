/*
 * Static helpers that read fields and extensions from BouncyCastle X509 certificates and turn them
 * into strings, byte arrays, levels, flags or dictionaries. Most extension readers go through
 * GetExtensionValue, which unwraps the extension's OCTET STRING into its inner ASN.1 object, and
 * GetStringFromGeneralName, which reads an implicitly tagged GeneralName as raw UTF-8 bytes.
 * GetSAN feeds CheckSSLContainsDomainInSAN, and the two subject/issuer dictionary builders share
 * the same OID-to-name lookup. The class keeps no state. Most methods catch parse failures and
 * return null, an empty string, 1 or -1 in place of throwing, so callers must tell those results
 * apart.
 */
namespace TelneLia.Service.PKI
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TelneLia.Service.PKI.Model;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

public static class CertificateUtil
{
  public static bool CheckSSLContainsDomainInSAN(
    X509Certificate baseCert,
    string currentServerDomain)
  {
    List<string> sans = CertificateUtil.GetSAN(baseCert);
    bool matched = false;
    if (sans == null)
      return matched;
    foreach (string san in sans)
    {
      if (san.Contains("*."))
      {
        int wildcardIndex = san.IndexOf("*.");
        string baseDomain = san.Substring(wildcardIndex + 2, san.Length - (wildcardIndex + 2));
        string suffix = "." + baseDomain;
        if (currentServerDomain.Length > suffix.Length && currentServerDomain.EndsWith(suffix, StringComparison.Ordinal) && currentServerDomain.IndexOf('.') == currentServerDomain.Length - suffix.Length)
        {
          matched = true;
          break;
        }
      }
      else if (san == currentServerDomain)
      {
        matched = true;
        break;
      }
    }
    return matched;
  }

  /// <summary>
  /// Parses DER bytes and defers to the certificate overload, so a parse failure propagates to the
  /// caller.
  /// </summary>
  public static bool IsSM2(byte[] certRaw)
  {
    X509Certificate cert = new X509CertificateParser().ReadCertificate(certRaw);
    return CertificateUtil.IsSM2(cert);
  }

  /// <summary>
  /// True only when the signature algorithm OID equals the library's SM2-with-SM3 identifier,
  /// compared as strings.
  /// </summary>
  public static bool IsSM2(X509Certificate cert) => cert.SigAlgOid == GMObjectIdentifiers.sm2sign_with_sm3.Id;

  /// <summary>
  /// Reads only the first CN value of the issuer DN and compares it with a fixed string by exact
  /// ordinal equality, spacing included. A missing issuer or CN leaves the name empty, giving
  /// false.
  /// </summary>
  public static bool IsVP(byte[] certRaw)
  {
    X509Certificate cert = new X509CertificateParser().ReadCertificate(certRaw);
    if (cert == null)
      return false;
    string issuerCommonName = "";
    if (cert.IssuerDN != null)
    {
      IList valueList = cert.IssuerDN.GetValueList(X509Name.CN);
      if (valueList != null && valueList.Count > 0)
        issuerCommonName = valueList[0].ToString();
    }
    return issuerCommonName == "BraneNor Secure Email CA  [Run by the Issuer]";
  }

  /// <summary>
  /// Returns null when the CRL distribution points extension is absent. It returns an empty string
  /// when no URI is found or when any step throws, for example a distribution point that has no
  /// name.
  /// </summary>
  public static string GetCRLURL(X509Certificate certificate)
  {
    try
    {
      Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, X509Extensions.CrlDistributionPoints.Id);
      if (extensionValue == null)
        return null;
      CrlDistPoint crlDistPoint = CrlDistPoint.GetInstance(extensionValue);
      if (crlDistPoint != null)
      {
        foreach (DistributionPoint distributionPoint in crlDistPoint.GetDistributionPoints())
        {
          DistributionPointName pointName = distributionPoint.DistributionPointName;
          if (pointName.PointType == DistributionPointName.FullName)
          {
            foreach (GeneralName name in ((GeneralNames) pointName.Name).GetNames())
            {
              // The first URI in the first fullName point is returned, and relative-name points
              // are skipped.
              if (name.TagNo == GeneralName.UniformResourceIdentifier)
                return DerIA5String.GetInstance((Asn1TaggedObject) name.ToAsn1Object(), false).GetString();
            }
          }
        }
      }
    }
    catch
    {
      return string.Empty;
    }
    return string.Empty;
  }

  /// <summary>
  /// Returns the DER encoding of the inner object of the extension with this fixed OID, or null
  /// when the extension is absent or cannot be parsed.
  /// </summary>
  public static byte[] GetCT(X509Certificate certificate)
  {
    Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, "1.3.6.1.4.1.11129.2.4.2");
    return extensionValue?.GetEncoded();
  }

  /// <summary>
  /// Result order: null when there is no AIA extension, otherwise the first caIssuers location as
  /// text. With no caIssuers entry, it falls back to the hex of the encoded AuthorityKeyIdentifier
  /// extension, the same value GetAuthrityKeyID trims. It returns an empty string if that fallback
  /// or any parse throws, including when the AKI extension is absent.
  /// </summary>
  public static string GetAIAURL(X509Certificate certificate)
  {
    string url = null;
    try
    {
      Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, X509Extensions.AuthorityInfoAccess.Id);
      if (extensionValue == null)
        return null;
      foreach (AccessDescription accessDescription in AuthorityInformationAccess.GetInstance(extensionValue).GetAccessDescriptions())
      {
        if (accessDescription.AccessMethod.Id == AccessDescription.IdADCAIssuers.Id)
        {
          url = accessDescription.AccessLocation.Name.ToString();
          break;
        }
      }
      if (url == null)
        url = Hex.ToHexString(certificate.GetExtensionValue(X509Extensions.AuthorityKeyIdentifier).GetEncoded());
    }
    catch (Exception ex)
    {
      return string.Empty;
    }
    return url;
  }

  /// <summary>
  /// Walks the AIA sequence by hand and returns the location of the first two-element entry whose
  /// method is id-ad-ocsp. It returns null when the extension or such an entry is missing, and an
  /// empty string on any exception.
  /// </summary>
  public static string GetOCSPURL(X509Certificate certificate)
  {
    try
    {
      Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, X509Extensions.AuthorityInfoAccess.Id);
      if (extensionValue == null)
        return null;
      Asn1Sequence accessDescriptions = (Asn1Sequence) extensionValue;
      for (int index = 0; index < accessDescriptions.Count; ++index)
      {
        Asn1Sequence accessDescription = (Asn1Sequence) accessDescriptions[index];
        if (accessDescription.Count == 2 && accessDescription[0] is DerObjectIdentifier && ((DerObjectIdentifier) accessDescription[0]).Id.Equals(AccessDescription.IdADOcsp.Id))
        {
          string url = CertificateUtil.GetStringFromGeneralName((Asn1Object) accessDescription[1]);
          return url ?? string.Empty;
        }
      }
    }
    catch (Exception ex)
    {
      return string.Empty;
    }
    return null;
  }

  /// <summary>
  /// Hexes the whole encoded extension, tag and length bytes included, and keeps at most the last
  /// 40 hex chars. For a 20-byte key id the bytes are 04 18 30 16 80 14 plus the id, 26 bytes or 52
  /// hex chars, so the last 40 chars are exactly the key id. Output over 64 chars, or a missing
  /// extension, gives an empty string.
  /// </summary>
  public static string GetAuthrityKeyID(X509Certificate certificate)
  {
    try
    {
      string hexString = Hex.ToHexString(certificate.GetExtensionValue(X509Extensions.AuthorityKeyIdentifier).GetEncoded());
      if (hexString.Length > 64)
        return string.Empty;
      return hexString.Length <= 40 ? hexString : hexString.Substring(hexString.Length - 40, 40);
    }
    catch
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Chooses one AKI form in fixed priority and reports it through keytype: key identifier (1),
  /// then serial number (3), then issuer name (2). keytype is left untouched when the extension is
  /// missing and null is returned when none of the three is present.
  /// </summary>
  public static string GetAuthrityKey(X509Certificate certificate, ref int keytype)
  {
    try
    {
      Asn1OctetString extensionValue = certificate.GetExtensionValue(X509Extensions.AuthorityKeyIdentifier);
      if (extensionValue == null)
        return string.Empty;
      AuthorityKeyIdentifier authorityKeyIdentifier = AuthorityKeyIdentifier.GetInstance(Asn1Sequence.GetInstance(extensionValue.GetOctets()));
      byte[] keyIdentifier = authorityKeyIdentifier.GetKeyIdentifier();
      GeneralNames authorityCertIssuer = authorityKeyIdentifier.AuthorityCertIssuer;
      Org.BouncyCastle.Math.BigInteger authorityCertSerialNumber = authorityKeyIdentifier.AuthorityCertSerialNumber;
      if (keyIdentifier != null)
      {
        keytype = 1;
        return Hex.ToHexString(keyIdentifier);
      }
      if (authorityCertSerialNumber != null)
      {
        keytype = 3;
        return Hex.ToHexString(authorityCertSerialNumber.ToByteArray());
      }
      if (authorityCertIssuer != null)
      {
        // keytype is set before the name is read, so it stays 2 even when the cast below throws
        // and an empty string is returned.
        keytype = 2;
        X509Name name = (X509Name) authorityCertIssuer.GetNames()[0].Name;
        // Only the first GeneralName is read. Its first CN wins at once; otherwise the last O seen
        // is returned.
        IList oidList = name.GetOidList();
        IList valueList = name.GetValueList();
        string organization = string.Empty;
        for (int index = 0; index < oidList.Count; ++index)
        {
          if (oidList[index].ToString() == X509Name.CN.Id)
            return valueList[index].ToString();
          if (oidList[index].ToString() == X509Name.O.Id)
            organization = valueList[index].ToString();
        }
        if (!string.IsNullOrEmpty(organization))
          return organization;
        return string.Empty;
      }
      return null;
    }
    catch
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Same trimming as GetAuthrityKeyID applied to the SubjectKeyIdentifier extension: the encoded
  /// OCTET STRING wrapper is hexed, empty above 64 chars, last 40 chars kept.
  /// </summary>
  public static string GetSubjectKeyID(X509Certificate certificate)
  {
    try
    {
      string hexString = Hex.ToHexString(certificate.GetExtensionValue(X509Extensions.SubjectKeyIdentifier).GetEncoded());
      if (hexString.Length > 64)
        return string.Empty;
      return hexString.Length <= 40 ? hexString : hexString.Substring(hexString.Length - 40, 40);
    }
    catch
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Each SAN entry is decoded through GetStringFromGeneralName and lowercased. If the extension is
  /// missing, the null cast fails on Count. If any single entry fails to decode, the whole result
  /// is null rather than a partial list.
  /// </summary>
  public static List<string> GetSAN(X509Certificate certificate)
  {
    List<string> san = new List<string>();
    try
    {
      Asn1Sequence asn1Sequence = (Asn1Sequence) CertificateUtil.GetExtensionValue(certificate, X509Extensions.SubjectAlternativeName.Id);
      for (int index = 0; index < asn1Sequence.Count; ++index)
      {
        Asn1Object names = asn1Sequence[index].ToAsn1Object();
        san.Add(CertificateUtil.GetStringFromGeneralName(names).ToLowerInvariant());
      }
    }
    catch
    {
      return null;
    }
    return san;
  }

  /// <summary>
  /// The library returns the extension as an OCTET STRING; re-reading its DER encoding recovers
  /// that OCTET STRING, and a second read of its contents yields the extension's actual ASN.1
  /// value. Any parse error yields null, the same as an absent extension.
  /// </summary>
  private static Asn1Object GetExtensionValue(X509Certificate cert, string oid)
  {
    try
    {
      byte[] octets = cert.GetExtensionValue(new DerObjectIdentifier(oid))?.GetDerEncoded();
      if (octets == null)
        return null;
      MemoryStream outerStream = new MemoryStream(octets);
      Asn1InputStream outerInput = new Asn1InputStream(outerStream);
      Asn1OctetString extensionOctets = (Asn1OctetString) outerInput.ReadObject();
      MemoryStream innerStream = new MemoryStream(extensionOctets.GetOctets());
      Asn1InputStream innerInput = new Asn1InputStream(innerStream);
      return innerInput.ReadObject();
    }
    catch
    {
      return null;
    }
  }

  /// <summary>
  /// Assumes an implicitly tagged GeneralName whose content is a primitive string, and decodes the
  /// content bytes as UTF-8. Other forms throw to the caller.
  /// </summary>
  private static string GetStringFromGeneralName(Asn1Object names)
  {
    byte[] octets = Asn1OctetString.GetInstance((Asn1TaggedObject) names, false).GetOctets();
    return Encoding.UTF8.GetString(octets, 0, octets.Length);
  }

  /// <summary>
  /// Picks the PolicyInformation at certificatePolicyPos and wraps it alone in a
  /// CertificatePolicies object. That object holds one entry, so only policyIdentifierPos 0 returns
  /// an OID and larger positions give an empty string. An absent extension, an out-of-range
  /// position or an exception also gives an empty string.
  /// </summary>
  public static string GetCertificatePolicyId(
    X509Certificate cert,
    int certificatePolicyPos,
    int policyIdentifierPos)
  {
    try
    {
      byte[] octets = cert.GetExtensionValue(X509Extensions.CertificatePolicies)?.GetOctets();
      if (octets == null)
        return string.Empty;
      Asn1Sequence asn1Sequence = (Asn1Sequence) new Asn1InputStream(new MemoryStream(octets)).ReadObject();
      if (asn1Sequence.Count <= certificatePolicyPos)
        return string.Empty;
      CertificatePolicies certificatePolicies = new CertificatePolicies(PolicyInformation.GetInstance(asn1Sequence[certificatePolicyPos]));
      return certificatePolicies.GetPolicyInformation().Length <= policyIdentifierPos ? string.Empty : certificatePolicies.GetPolicyInformation()[policyIdentifierPos].PolicyIdentifier.Id;
    }
    catch (Exception ex)
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// certAlgType is reset to Unknown first so every exit path leaves it assigned. The issuer-name
  /// check with a chain validation against the V5 issuer runs before any policy parsing and returns
  /// 5. Otherwise the first policy OID found among the eight listed decides both the level and the
  /// algorithm type. No extension, an empty sequence, no match or any exception returns 1.
  /// </summary>
  public static int GetBraneNorLevel(X509Certificate cert, out CertAlgType certAlgType)
  {
    certAlgType = CertAlgType.Unknown;
    string[] rsaPolicyIds = new string[]
    {
      "1.3.6.1.4.1.50775.11",
      "1.3.6.1.4.1.50775.12",
      "1.3.6.1.4.1.50775.13",
      "1.3.6.1.4.1.50775.14"
    };
    string[] sm2PolicyIds = new string[]
    {
      "1.2.156.150570.11",
      "1.2.156.150570.12",
      "1.2.156.150570.13",
      "1.2.156.150570.14"
    };
    try
    {
      if (cert.IssuerDN.ToString().Contains("BraneNor Secure Email CA") && PKIHelper.ValidateUsingParent(BranenorClientRoots.V5Issuer, cert))
        return 5;
      Asn1OctetString extensionValue = cert.GetExtensionValue(X509Extensions.CertificatePolicies);
      if (extensionValue == null)
        return 1;
      byte[] octets = extensionValue.GetOctets();
      if (octets == null)
        return 1;
      Asn1Sequence asn1Sequence = (Asn1Sequence) new Asn1InputStream(new MemoryStream(octets)).ReadObject();
      if (asn1Sequence.Count == 0)
        return 1;
      foreach (object policy in asn1Sequence)
      {
        CertificatePolicies certificatePolicies = new CertificatePolicies(PolicyInformation.GetInstance(policy));
        if (certificatePolicies.GetPolicyInformation().Length != 0)
        {
          foreach (PolicyInformation policyInformation in certificatePolicies.GetPolicyInformation())
          {
            string id = policyInformation.PolicyIdentifier.Id;
            // The outer loop follows the certificate's policy order, so when several listed OIDs
            // are present the earliest one wins. Arc ".11" to ".14" maps to levels 1 to 4, and the
            // root arc separates SM2 from RSA.
            if (rsaPolicyIds.Contains(id) || sm2PolicyIds.Contains(id))
            {
              int braneNorLevel = 1;
              switch (id)
              {
                case "1.2.156.150570.11":
                  certAlgType = CertAlgType.SM2;
                  braneNorLevel = 1;
                  break;
                case "1.3.6.1.4.1.50775.11":
                  certAlgType = CertAlgType.RSA;
                  braneNorLevel = 1;
                  break;
                case "1.2.156.150570.12":
                  certAlgType = CertAlgType.SM2;
                  braneNorLevel = 2;
                  break;
                case "1.3.6.1.4.1.50775.12":
                  certAlgType = CertAlgType.RSA;
                  braneNorLevel = 2;
                  break;
                case "1.2.156.150570.13":
                  certAlgType = CertAlgType.SM2;
                  braneNorLevel = 3;
                  break;
                case "1.3.6.1.4.1.50775.13":
                  certAlgType = CertAlgType.RSA;
                  braneNorLevel = 3;
                  break;
                case "1.2.156.150570.14":
                  certAlgType = CertAlgType.SM2;
                  braneNorLevel = 4;
                  break;
                case "1.3.6.1.4.1.50775.14":
                  certAlgType = CertAlgType.RSA;
                  braneNorLevel = 4;
                  break;
                default:
                  certAlgType = CertAlgType.Unknown;
                  braneNorLevel = 1;
                  break;
              }
              return braneNorLevel;
            }
          }
        }
      }
    }
    catch
    {
      return 1;
    }
    return 1;
  }

  /// <summary>
  /// Same policy walk as GetBraneNorLevel: the first of the four fixed OIDs found in the
  /// certificate's policy order maps to 1 to 4. No extension, an empty list, no listed OID or a
  /// parse error gives -1.
  /// </summary>
  public static int GetSSLLevel(X509Certificate cert)
  {
    string[] sslPolicyIds = new string[]
    {
      "2.23.140.1.2.1",
      "2.23.140.1.2.3",
      "2.23.140.1.2.2",
      "2.23.140.1.1"
    };
    try
    {
      byte[] octets = cert.GetExtensionValue(X509Extensions.CertificatePolicies)?.GetOctets();
      if (octets == null)
        return -1;
      Asn1Sequence asn1Sequence = (Asn1Sequence) new Asn1InputStream(new MemoryStream(octets)).ReadObject();
      if (asn1Sequence.Count == 0)
        return -1;
      foreach (object policy in asn1Sequence)
      {
        CertificatePolicies certificatePolicies = new CertificatePolicies(PolicyInformation.GetInstance(policy));
        if (certificatePolicies.GetPolicyInformation().Length != 0)
        {
          foreach (PolicyInformation policyInformation in certificatePolicies.GetPolicyInformation())
          {
            string id = policyInformation.PolicyIdentifier.Id;
            if (sslPolicyIds.Contains(id))
            {
              int sslLevel = -1;
              switch (id)
              {
                case "2.23.140.1.2.1":
                  sslLevel = 1;
                  break;
                case "2.23.140.1.2.3":
                  sslLevel = 2;
                  break;
                case "2.23.140.1.2.2":
                  sslLevel = 3;
                  break;
                case "2.23.140.1.1":
                  sslLevel = 4;
                  break;
                default:
                  sslLevel = -1;
                  break;
              }
              return sslLevel;
            }
          }
        }
      }
    }
    catch
    {
      return -1;
    }
    return -1;
  }

  /// <summary>
  /// Parsing errors from the raw bytes are thrown here, not converted to -1, because the parse
  /// happens outside the try block.
  /// </summary>
  public static int GetSSLLevel(byte[] raw)
  {
    X509Certificate cert = new X509CertificateParser().ReadCertificate(raw);
    return CertificateUtil.GetSSLLevel(cert);
  }

  /// <summary>
  /// Builds a name-to-value map of the subject DN. Each attribute OID is looked up in
  /// X509Name.DefaultLookup, whose values are OIDs, and the first enumerated key with a matching
  /// OID is used upper-cased. Unknown OIDs stay as dotted strings. Repeated attributes are merged
  /// by AddCertSubjectDic.
  /// </summary>
  public static Dictionary<string, string> AnalysisCertificateSubject(X509Certificate cert)
  {
    Dictionary<string, string> subjects = new Dictionary<string, string>();
    IList oidList = cert.CertificateStructure.Subject.GetOidList();
    IList valueList = cert.CertificateStructure.Subject.GetValueList();
    for (int index = 0; index < oidList.Count; ++index)
    {
      bool flag = false;
      IDictionaryEnumerator enumerator = X509Name.DefaultLookup.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          DictionaryEntry current = (DictionaryEntry) enumerator.Current;
          string key = current.Key.ToString();
          string str = current.Value.ToString();
          if (oidList[index].ToString() == str)
          {
            CertificateUtil.AddCertSubjectDic(key.ToUpperInvariant(), valueList[index].ToString(), subjects);
            flag = true;
            break;
          }
        }
      }
      finally
      {
        // The enumerator is disposed only if its concrete type supports it, mirroring what foreach
        // would do.
        if (enumerator is IDisposable disposable)
          disposable.Dispose();
      }
      if (!flag)
        CertificateUtil.AddCertSubjectDic(oidList[index].ToString(), valueList[index].ToString(), subjects);
    }
    return subjects;
  }

  /// <summary>
  /// Same lookup as AnalysisCertificateSubject, but a repeated attribute keeps its first value and
  /// later ones are dropped. A null certificate gives an empty map and any exception gives null.
  /// </summary>
  public static Dictionary<string, string> AnalysisCertificateIssuer(
    X509Certificate cert)
  {
    try
    {
      Dictionary<string, string> issuers = new Dictionary<string, string>();
      if (cert == null)
        return issuers;
      IList oidList = cert.CertificateStructure.Issuer.GetOidList();
      IList valueList = cert.CertificateStructure.Issuer.GetValueList();
      for (int index = 0; index < oidList.Count; ++index)
      {
          bool flag = false;
        IDictionaryEnumerator enumerator = X509Name.DefaultLookup.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            DictionaryEntry current = (DictionaryEntry) enumerator.Current;
            string key = current.Key.ToString();
            string str = current.Value.ToString();
            if (oidList[index].ToString() == str)
            {
              if (!issuers.ContainsKey(key.ToUpper()))
                issuers.Add(key.ToUpper(), valueList[index].ToString());
              flag = true;
              break;
            }
          }
        }
        finally
        {
          if (enumerator is IDisposable disposable)
            disposable.Dispose();
        }
        if (!flag && !issuers.ContainsKey(oidList[index].ToString()))
          issuers.Add(oidList[index].ToString(), valueList[index].ToString());
      }
      return issuers;
    }
    catch
    {
      return null;
    }
  }

  /// <summary>
  /// The new value is prepended: with OU=A read before OU=B, the key OU ends up as "B,A".
  /// </summary>
  private static void AddCertSubjectDic(
    string key,
    string value,
    Dictionary<string, string> subjects)
  {
    if (!subjects.ContainsKey(key))
      subjects.Add(key, value);
    else
      subjects[key] = value + "," + subjects[key];
  }

  /// <summary>
  /// Only DigitalSignature and KeyEncipherment decide the result. Both give SignatureAndEncryption,
  /// either alone gives the matching single type, and other bits alone such as NonRepudiation give
  /// None. A certificate with no key usage maps to None through GetKeyUsageFlags.
  /// </summary>
  public static CertUsableType GetCertificateUsableType(X509Certificate certificate)
  {
    X509KeyUsageFlags keyUsageFlags = CertificateUtil.GetKeyUsageFlags(certificate.GetKeyUsage());
    CertUsableType certificateUsableType = CertUsableType.None;
    if (keyUsageFlags == X509KeyUsageFlags.None)
      return certificateUsableType;
    X509KeyUsageFlags signatureFlag = X509KeyUsageFlags.DigitalSignature;
    X509KeyUsageFlags encryptionFlag = X509KeyUsageFlags.KeyEncipherment;
    if (keyUsageFlags.HasAnyFlag(signatureFlag) && keyUsageFlags.HasAnyFlag(encryptionFlag))
      certificateUsableType = CertUsableType.SignatureAndEncryption;
    else if (keyUsageFlags.HasAnyFlag(signatureFlag))
      certificateUsableType = CertUsableType.Signature;
    else if (keyUsageFlags.HasAnyFlag(encryptionFlag))
      certificateUsableType = CertUsableType.Encryption;
    return certificateUsableType;
  }

  /// <summary>
  /// Converts the key usage bit array into flags by indexing it with each X509KeyUsageBits
  /// position. A null array yields None.
  /// </summary>
  private static X509KeyUsageFlags GetKeyUsageFlags(bool[] usage)
  {
    X509KeyUsageFlags keyUsageFlags = X509KeyUsageFlags.None;
    if (usage != null)
    {
      if (usage[(int) X509KeyUsageBits.DigitalSignature])
        keyUsageFlags |= X509KeyUsageFlags.DigitalSignature;
      if (usage[(int) X509KeyUsageBits.NonRepudiation])
        keyUsageFlags |= X509KeyUsageFlags.NonRepudiation;
      if (usage[(int) X509KeyUsageBits.KeyEncipherment])
        keyUsageFlags |= X509KeyUsageFlags.KeyEncipherment;
      if (usage[(int) X509KeyUsageBits.DataEncipherment])
        keyUsageFlags |= X509KeyUsageFlags.DataEncipherment;
      if (usage[(int) X509KeyUsageBits.KeyAgreement])
        keyUsageFlags |= X509KeyUsageFlags.KeyAgreement;
      if (usage[(int) X509KeyUsageBits.KeyCertSign])
        keyUsageFlags |= X509KeyUsageFlags.KeyCertSign;
      if (usage[(int) X509KeyUsageBits.CrlSign])
        keyUsageFlags |= X509KeyUsageFlags.CrlSign;
      if (usage[(int) X509KeyUsageBits.EncipherOnly])
        keyUsageFlags |= X509KeyUsageFlags.EncipherOnly;
      if (usage[(int) X509KeyUsageBits.DecipherOnly])
        keyUsageFlags |= X509KeyUsageFlags.DecipherOnly;
    }
    return keyUsageFlags;
  }

  /// <summary>
  /// Both enums are converted to UInt32 and ANDed. For DigitalSignature|KeyEncipherment tested
  /// against DigitalSignature, the AND keeps one bit and gives true. A matchTo of zero always gives
  /// false.
  /// </summary>
  private static bool HasAnyFlag(this System.Enum input, System.Enum matchTo)
  {
    return (Convert.ToUInt32(input) & Convert.ToUInt32(matchTo)) > 0U;
  }
}
}
