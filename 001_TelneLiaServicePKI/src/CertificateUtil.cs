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
    List<string> source = CertificateUtil.GetSAN(baseCert);
    bool flag = false;
    // A null list, from a parse failure or no extension, never matches.
    if (source == null)
      return flag;
    foreach (string str in source)
    {
      if (str.Contains("*."))
      {
        int length = str.IndexOf("*.");
        string oldValue = str.Substring(length + 2, str.Length - (length + 2));
        string suffix = "." + oldValue;
        // Only one label may stand in for the "*": for "*.example.com" the suffix is
        // ".example.com", so "a.example.com" matches (first '.' at 1 = 13 - 12), "a.b.example.com"
        // fails and the bare "example.com" fails the length test.
        if (currentServerDomain.Length > suffix.Length && currentServerDomain.EndsWith(suffix, StringComparison.Ordinal) && currentServerDomain.IndexOf('.') == currentServerDomain.Length - suffix.Length)
        {
          flag = true;
          break;
        }
      }
      else if (str == currentServerDomain)
      {
        flag = true;
        break;
      }
    }
    return flag;
  }

  public static bool IsSM2(byte[] certRaw)
  {
    X509Certificate cert = new X509CertificateParser().ReadCertificate(certRaw);
    return CertificateUtil.IsSM2(cert);
  }

  public static bool IsSM2(X509Certificate cert) => cert.SigAlgOid == "1.2.156.10197.1.501";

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
    string issuerName = issuerCommonName;
    // Exact ordinal match on the first issuer CN only, including its spacing.
    return issuerName == "BraneNor Secure Email CA  [Run by the Issuer]";
  }

  public static string GetCRLURL(X509Certificate certificate)
  {
    try
    {
      Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, X509Extensions.CrlDistributionPoints.Id);
      // Null means no extension, and empty means no URI or a parse error.
      if (extensionValue == null)
        return (string) null;
      CrlDistPoint instance = CrlDistPoint.GetInstance((object) extensionValue);
      if (instance != null)
      {
        foreach (DistributionPoint distributionPoint in instance.GetDistributionPoints())
        {
          DistributionPointName pointName = distributionPoint.DistributionPointName;
          if (pointName.PointType == 0)
          {
            foreach (GeneralName name in ((GeneralNames) pointName.Name).GetNames())
            {
              // Tag 6 is uniformResourceIdentifier. The first URI in the first fullName point is
              // returned, and relative-name points are skipped.
              if (name.TagNo == 6)
                return ((DerStringBase) DerIA5String.GetInstance((Asn1TaggedObject) name.ToAsn1Object(), false)).GetString();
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

  public static byte[] GetCT(X509Certificate certificate)
  {
    Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, "1.3.6.1.4.1.11129.2.4.2");
    // The result is the DER of the inner extension value, not of its wrapping OCTET STRING.
    return extensionValue == null ? (byte[]) null : extensionValue.GetEncoded();
  }

  public static string GetAIAURL(X509Certificate certificate)
  {
    string str = (string) null;
    try
    {
      Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, X509Extensions.AuthorityInfoAccess.Id);
      if (extensionValue == null)
        return (string) null;
      foreach (AccessDescription accessDescription in AuthorityInformationAccess.GetInstance((object) extensionValue).GetAccessDescriptions())
      {
        // Only the caIssuers method is taken, and its first entry wins.
        if (accessDescription.AccessMethod.Id == "1.3.6.1.5.5.7.48.2")
        {
          str = accessDescription.AccessLocation.Name.ToString();
          break;
        }
      }
      if (str == null)
        str = Hex.ToHexString(certificate.GetExtensionValue(X509Extensions.AuthorityKeyIdentifier).GetEncoded());
    }
    catch (Exception ex)
    {
      return string.Empty;
    }
    return str;
  }

  public static string GetOCSPURL(X509Certificate certificate)
  {
    try
    {
      Asn1Object extensionValue = CertificateUtil.GetExtensionValue(certificate, X509Extensions.AuthorityInfoAccess.Id);
      if (extensionValue == null)
        return (string) null;
      Asn1Sequence asn1Sequence = (Asn1Sequence) extensionValue;
      for (int index = 0; index < asn1Sequence.Count; ++index)
      {
        Asn1Sequence seg = (Asn1Sequence) asn1Sequence[index];
        // Each access description must be a two-element sequence led by the OCSP method OID. Null
        // means no such entry and empty means an error.
        if (seg.Count == 2 && seg[0] is DerObjectIdentifier && ((DerObjectIdentifier) seg[0]).Id.Equals("1.3.6.1.5.5.7.48.1"))
        {
          string fromGeneralName = CertificateUtil.GetStringFromGeneralName((Asn1Object) seg[1]);
          return fromGeneralName == null ? string.Empty : fromGeneralName;
        }
      }
    }
    catch (Exception ex)
    {
      return string.Empty;
    }
    return (string) null;
  }

  public static string GetAuthrityKeyID(X509Certificate certificate)
  {
    try
    {
      string hexString = Hex.ToHexString(certificate.GetExtensionValue(X509Extensions.AuthorityKeyIdentifier).GetEncoded());
      if (hexString.Length > 64)
        return string.Empty;
      // The hex covers the whole encoded extension value, tags included, and the last 40
      // characters keep the final 20 bytes. For a 20-byte key identifier the encoding is 26 bytes
      // (52 hex), so the result is the bare identifier. Anything over 64 hex gives empty, and 40
      // or fewer is returned with its tags.
      return hexString.Length <= 40 ? hexString : hexString.Substring(hexString.Length - 40, 40);
    }
    catch
    {
      return string.Empty;
    }
  }

  public static string GetAuthrityKey(X509Certificate certificate, ref int keytype)
  {
    try
    {
      Asn1OctetString extensionValue = certificate.GetExtensionValue(X509Extensions.AuthorityKeyIdentifier);
      if (extensionValue == null)
        return string.Empty;
      AuthorityKeyIdentifier instance = AuthorityKeyIdentifier.GetInstance((object) Asn1Sequence.GetInstance((object) extensionValue.GetOctets()));
      byte[] keyIdentifier = instance.GetKeyIdentifier();
      GeneralNames authorityCertIssuer = instance.AuthorityCertIssuer;
      Org.BouncyCastle.Math.BigInteger authorityCertSerialNumber = instance.AuthorityCertSerialNumber;
      // Precedence is key identifier (keytype 1), then serial (3), then issuer name (2). keytype
      // is left untouched when empty or null is returned.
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
        keytype = 2;
        // Only the first issuer GeneralName is read, and it must be a directory name or the cast
        // throws and empty is returned. The first CN wins; failing that, the last O seen.
        X509Name name = (X509Name) authorityCertIssuer.GetNames()[0].Name;
        IList oidList = name.GetOidList();
        IList valueList = name.GetValueList();
        string str = string.Empty;
        for (int index = 0; index < oidList.Count; ++index)
        {
          if (oidList[index].ToString() == "2.5.4.3")
            return valueList[index].ToString();
          if (oidList[index].ToString() == "2.5.4.10")
            str = valueList[index].ToString();
        }
        if (!string.IsNullOrEmpty(str))
          return str;
        return string.Empty;
      }
      // Null here means the extension exists but carries none of the three fields, while empty
      // means it is missing or unreadable.
      return (string) null;
    }
    catch
    {
      return string.Empty;
    }
  }

  public static string GetSubjectKeyID(X509Certificate certificate)
  {
    try
    {
      string hexString = Hex.ToHexString(certificate.GetExtensionValue(X509Extensions.SubjectKeyIdentifier).GetEncoded());
      if (hexString.Length > 64)
        return string.Empty;
      // Same trimming as the authority key: a 20-byte identifier encodes to 24 bytes (48 hex), and
      // its last 40 characters are the identifier itself.
      return hexString.Length <= 40 ? hexString : hexString.Substring(hexString.Length - 40, 40);
    }
    catch
    {
      return string.Empty;
    }
  }

  public static List<string> GetSAN(X509Certificate certificate)
  {
    List<string> san = new List<string>();
    try
    {
      // A missing extension leaves a null sequence whose Count throws, so the result is null
      // rather than an empty list. One entry that fails to convert also nulls the whole list.
      Asn1Sequence asn1Sequence = (Asn1Sequence) CertificateUtil.GetExtensionValue(certificate, "2.5.29.17");
      for (int index = 0; index < asn1Sequence.Count; ++index)
      {
        Asn1Object names = asn1Sequence[index].ToAsn1Object();
        // Entries are lowercased while the domain checked against them is not, so a caller must
        // pass the server name in lowercase to match under ordinal comparison.
        san.Add(CertificateUtil.GetStringFromGeneralName(names).ToLowerInvariant());
      }
    }
    catch
    {
      return (List<string>) null;
    }
    return san;
  }

  private static Asn1Object GetExtensionValue(X509Certificate cert, string oid)
  {
    try
    {
      // The library returns the extension's OCTET STRING. It is re-encoded, read once to get that
      // string and read again to get the structure inside it. Any failure, or a missing extension,
      // gives null, so callers cannot tell the two apart.
      byte[] octets = cert.GetExtensionValue(new DerObjectIdentifier(oid))?.GetDerEncoded();
      if (octets == null)
        return (Asn1Object) null;
      MemoryStream outerStream = new MemoryStream(octets);
      Asn1InputStream outerInput = new Asn1InputStream((Stream) outerStream);
      Asn1OctetString instance = (Asn1OctetString) outerInput.ReadObject();
      MemoryStream innerStream = new MemoryStream(instance.GetOctets());
      Asn1InputStream innerInput = new Asn1InputStream((Stream) innerStream);
      return innerInput.ReadObject();
    }
    catch
    {
      return (Asn1Object) null;
    }
  }

  private static string GetStringFromGeneralName(Asn1Object names)
  {
    // The tagged value is read implicitly as raw octets and decoded as UTF-8, which gives text
    // only for name forms whose content is a string.
    byte[] octets = Asn1OctetString.GetInstance((Asn1TaggedObject) names, false).GetOctets();
    return Encoding.UTF8.GetString(octets, 0, octets.Length);
  }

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
      Asn1Sequence asn1Sequence = (Asn1Sequence) new Asn1InputStream((Stream) new MemoryStream(octets)).ReadObject();
      if (asn1Sequence.Count <= certificatePolicyPos)
        return string.Empty;
      // Each element is wrapped as a single PolicyInformation, so the inner array always has
      // length 1 and any policyIdentifierPos other than 0 returns empty.
      CertificatePolicies certificatePolicies = new CertificatePolicies(PolicyInformation.GetInstance((object) asn1Sequence[certificatePolicyPos]));
      return certificatePolicies.GetPolicyInformation().Length <= policyIdentifierPos ? string.Empty : certificatePolicies.GetPolicyInformation()[policyIdentifierPos].PolicyIdentifier.Id;
    }
    catch (Exception ex)
    {
      return string.Empty;
    }
  }

  public static int GetBraneNorLevel(X509Certificate cert, out CertAlgType certAlgType)
  {
    certAlgType = CertAlgType.Unknown;
    string[] rsaPolicyIds = new string[4]
    {
      "1.3.6.1.4.1.50775.11",
      "1.3.6.1.4.1.50775.12",
      "1.3.6.1.4.1.50775.13",
      "1.3.6.1.4.1.50775.14"
    };
    string[] sm2PolicyIds = new string[4]
    {
      "1.2.156.150570.11",
      "1.2.156.150570.12",
      "1.2.156.150570.13",
      "1.2.156.150570.14"
    };
    try
    {
      // This check runs before the policies are read, so a match returns 5 even with a level
      // policy present, and certAlgType stays Unknown.
      if (cert.IssuerDN.ToString().Contains("BraneNor Secure Email CA") && PKIHelper.ValidateUsingParent(BranenorClientRoots.V5Issuer, cert))
        return 5;
      Asn1OctetString extensionValue = cert.GetExtensionValue(X509Extensions.CertificatePolicies);
      // Level 1 is the floor for a missing or empty extension, no matching policy, or any parse
      // error.
      if (extensionValue == null)
        return 1;
      byte[] octets = extensionValue.GetOctets();
      if (octets == null)
        return 1;
      Asn1Sequence asn1Sequence = (Asn1Sequence) new Asn1InputStream((Stream) new MemoryStream(octets)).ReadObject();
      if (asn1Sequence.Count == 0)
        return 1;
      foreach (object obj in (IEnumerable) asn1Sequence)
      {
        CertificatePolicies certificatePolicies = new CertificatePolicies(PolicyInformation.GetInstance(obj));
        if (certificatePolicies.GetPolicyInformation().Length != 0)
        {
          foreach (PolicyInformation policyInformation in certificatePolicies.GetPolicyInformation())
          {
            string id = policyInformation.PolicyIdentifier.Id;
            // The first listed policy that matches wins, in extension order. The last two digits
            // 11 to 14 map to levels 1 to 4, and the OID branch sets the algorithm family.
            if (((IEnumerable<string>) rsaPolicyIds).Contains<string>(id) || ((IEnumerable<string>) sm2PolicyIds).Contains<string>(id))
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

  public static int GetSSLLevel(X509Certificate cert)
  {
    string[] strArray = new string[4]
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
      Asn1Sequence asn1Sequence = (Asn1Sequence) new Asn1InputStream((Stream) new MemoryStream(octets)).ReadObject();
      if (asn1Sequence.Count == 0)
        return -1;
      foreach (object obj in (IEnumerable) asn1Sequence)
      {
        CertificatePolicies certificatePolicies = new CertificatePolicies(PolicyInformation.GetInstance(obj));
        if (certificatePolicies.GetPolicyInformation().Length != 0)
        {
          foreach (PolicyInformation policyInformation in certificatePolicies.GetPolicyInformation())
          {
            string id = policyInformation.PolicyIdentifier.Id;
            if (((IEnumerable<string>) strArray).Contains<string>(id))
            {
              int sslLevel = -1;
              // Domain, individual, organization and extended validation map to 1, 2, 3 and 4; -1
              // means none found or unreadable.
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

  public static int GetSSLLevel(byte[] raw)
  {
    X509Certificate cert = new X509CertificateParser().ReadCertificate(raw);
    return CertificateUtil.GetSSLLevel(cert);
  }

  public static Dictionary<string, string> AnalysisCertificateSubject(X509Certificate cert)
  {
    Dictionary<string, string> subjects = new Dictionary<string, string>();
    IList oidList = cert.CertificateStructure.Subject.GetOidList();
    IList valueList = cert.CertificateStructure.Subject.GetValueList();
    for (int index = 0; index < oidList.Count; ++index)
    {
      new DerObjectIdentifier(oidList[index].ToString());
      bool flag = false;
      IDictionaryEnumerator enumerator = X509Name.DefaultLookup.GetEnumerator();
      try
      {
        while (((IEnumerator) enumerator).MoveNext())
        {
          DictionaryEntry current = (DictionaryEntry) enumerator.Current;
          string key = current.Key.ToString();
          string str = current.Value.ToString();
          if (oidList[index].ToString() == str)
          {
            // Keys come from the library's name table, uppercased. If that table has several names
            // for one OID, the key depends on its enumeration order. Unknown OIDs are keyed by
            // their dotted form.
            CertificateUtil.AddCertSubjectDic(key.ToUpperInvariant(), valueList[index].ToString(), subjects);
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
      if (!flag)
        CertificateUtil.AddCertSubjectDic(oidList[index].ToString(), valueList[index].ToString(), subjects);
    }
    return subjects;
  }

  public static Dictionary<string, string> AnalysisCertificateIssuer(
    X509Certificate cert)
  {
    try
    {
      Dictionary<string, string> issuers = new Dictionary<string, string>();
      // A null certificate gives an empty map, while a parse error gives null.
      if (cert == null)
        return issuers;
      IList oidList = cert.CertificateStructure.Issuer.GetOidList();
      IList valueList = cert.CertificateStructure.Issuer.GetValueList();
      for (int index = 0; index < oidList.Count; ++index)
      {
        new DerObjectIdentifier(oidList[index].ToString());
        bool flag = false;
        IDictionaryEnumerator enumerator = X509Name.DefaultLookup.GetEnumerator();
        try
        {
          while (((IEnumerator) enumerator).MoveNext())
          {
            DictionaryEntry current = (DictionaryEntry) enumerator.Current;
            string key = current.Key.ToString();
            string str = current.Value.ToString();
            if (oidList[index].ToString() == str)
            {
              // Unlike the subject map, a repeated issuer attribute keeps only its first value.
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
      return (Dictionary<string, string>) null;
    }
  }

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

  public static CertUsableType GetCertificateUsableType(X509Certificate certificate)
  {
    X509KeyUsageFlags keyUsageFlags = CertificateUtil.GetKeyUsageFlags(certificate.GetKeyUsage());
    CertUsableType certificateUsableType = CertUsableType.None;
    // No KeyUsage extension, or no bits set, yields None.
    if (keyUsageFlags == X509KeyUsageFlags.None)
      return certificateUsableType;
    X509KeyUsageFlags signatureFlag = X509KeyUsageFlags.DigitalSignature;
    X509KeyUsageFlags encryptionFlag = X509KeyUsageFlags.KeyEncipherment;
    // Only digitalSignature and keyEncipherment count, so a key with nonRepudiation alone maps to
    // None.
    if (keyUsageFlags.HashFlag((System.Enum) signatureFlag) && keyUsageFlags.HashFlag((System.Enum) encryptionFlag))
      certificateUsableType = CertUsableType.SignatureAndEncryption;
    else if (keyUsageFlags.HashFlag((System.Enum) signatureFlag))
      certificateUsableType = CertUsableType.Signature;
    else if (keyUsageFlags.HashFlag((System.Enum) encryptionFlag))
      certificateUsableType = CertUsableType.Encryption;
    return certificateUsableType;
  }

  private static X509KeyUsageFlags GetKeyUsageFlags(bool[] usage)
  {
    X509KeyUsageFlags keyUsageFlags = X509KeyUsageFlags.None;
    if (usage != null)
    {
      // Indexes follow KeyUsage bit order, 0 digitalSignature to 8 decipherOnly, so the array must
      // hold at least nine entries.
      if (usage[0])
        keyUsageFlags |= X509KeyUsageFlags.DigitalSignature;
      if (usage[1])
        keyUsageFlags |= X509KeyUsageFlags.NonRepudiation;
      if (usage[2])
        keyUsageFlags |= X509KeyUsageFlags.KeyEncipherment;
      if (usage[3])
        keyUsageFlags |= X509KeyUsageFlags.DataEncipherment;
      if (usage[4])
        keyUsageFlags |= X509KeyUsageFlags.KeyAgreement;
      if (usage[5])
        keyUsageFlags |= X509KeyUsageFlags.KeyCertSign;
      if (usage[6])
        keyUsageFlags |= X509KeyUsageFlags.CrlSign;
      if (usage[7])
        keyUsageFlags |= X509KeyUsageFlags.EncipherOnly;
      if (usage[8])
        keyUsageFlags |= X509KeyUsageFlags.DecipherOnly;
    }
    return keyUsageFlags;
  }

  private static bool HashFlag(this System.Enum input, System.Enum matchTo)
  {
    // True when any bit is shared, so a multi-bit matchTo means "any of", not "all of".
    return ((uint) Convert.ToUInt32((object) input) & Convert.ToUInt32((object) matchTo)) > 0U;
  }
}
}
