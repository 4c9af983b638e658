/*
 * Keeps shared static PKI state: a fixed list of 64-character hex strings and a settable issuer
 * certificate, both read from the same instance by every caller.
 */
using Org.BouncyCastle.X509;
using System.Collections.Generic;

namespace TelneLia.Service.PKI
{
    public class BranenorClientRoots
    {
        /// <summary>
        /// The list is public and mutable, so any code can change its entries at runtime and every
        /// reader sees the change.
        /// </summary>
        public static List<string> BranenorIssueIntermediasAuthorityKeys = new List<string>() {
                 "5623daa51206d02b57e576c2bdc88c37a0c5bb919c1a39fb4bcbca1b6eace4a8"
                ,"d001ef0270f308e0aac1bf78225754c11a9d219d58f0a23cc3d5d4d841cfa887"
                ,"d74f8212b62cb83d09600d43fcbf3c7b5edbc259140d59bbd68a7d3a1ba2ac64"
                ,"703bdb17b267ba0a6a965a83d1872a5ac0380597c2673b88b08d820e0aafc152"
                ,"14ffc868a5b7fdd77569c25dfdc410fc0acfb62a63b31230546bafac5a64185e"
                ,"5623daa51206d02b57e576c2bdc88c37a0c5bb919c1a39fb4bcbca1b6eace4a8"
                ,"05174c400d81c4048aae237f46a8a4268c94ce8dcc6aa376ecb398464b1abe9a"
                ,"687e6e03f88f0040aeb53ddd115c7e062d4e5eb796982f03fe725ab88992c4cf"
                ,"f6512fe282bb143bddd43ea34da0bf593b86de2dd2721ebed710b6e7da1f4de7"
            };

        /// <summary>
        /// This stays null until some caller assigns it.
        /// </summary>
        public static X509Certificate V5Issuer { get; set; }
    }
}
