/*
 * Serializable pairing of a SignWay value with display text taken from the value's Description
 * helper.
 */
using System;
using TelneLia.Core.Helper;

namespace PDFSignTool.Models
{
    [Serializable]
    public class SignWayModel
    {
        /// <summary>
        /// 签名方式
        /// </summary>
        public SignWay SignWay { get; set; }

        public string? DisplayValue { get; set; }

        /// <summary>
        /// The parameterless constructor leaves SignWay at its default value and DisplayValue null.
        /// </summary>
        public SignWayModel()
        {

        }
        public SignWayModel(SignWay signWay)
        {
            SignWay = signWay;
            DisplayValue = signWay.Description();
        }
    }
}
