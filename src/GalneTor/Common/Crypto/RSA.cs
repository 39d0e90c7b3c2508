using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BraroVel.GalneTor.Common.Crypto {
    public class RSA {
        /// <summary>
        /// 用 X.509 SubjectPublicKeyInfo（base64）公钥以 PKCS#1 v1.5 加密 UTF-8 文本，返回 base64
        /// </summary>
        public static string EncryptToBase64(string publicKey, string text) {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
                rsa.ImportParameters(ReadPublicKey(Convert.FromBase64String(publicKey)));
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }

        /// <summary>
        /// SEQUENCE { SEQUENCE { OID, NULL }, BIT STRING { SEQUENCE { INTEGER n, INTEGER e } } }
        /// </summary>
        private static RSAParameters ReadPublicKey(byte[] der) {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(der))) {
                ReadHeader(reader, 0x30);
                int algorithmLength = ReadHeader(reader, 0x30);
                reader.ReadBytes(algorithmLength);
                ReadHeader(reader, 0x03);
                reader.ReadByte(); // BIT STRING 的未用位数
                ReadHeader(reader, 0x30);
                return new RSAParameters {
                    Modulus = ReadInteger(reader),
                    Exponent = ReadInteger(reader)
                };
            }
        }

        private static byte[] ReadInteger(BinaryReader reader) {
            byte[] value = reader.ReadBytes(ReadHeader(reader, 0x02));
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0) {
                skip++;
            }
            byte[] result = new byte[value.Length - skip];
            Array.Copy(value, skip, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// 读取标签与长度，返回内容长度
        /// </summary>
        private static int ReadHeader(BinaryReader reader, byte tag) {
            if (reader.ReadByte() != tag) {
                throw new CryptographicException("公钥格式错误");
            }
            int length = reader.ReadByte();
            if (length > 0x80) {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++) {
                    length = (length << 8) | reader.ReadByte();
                }
            }
            return length;
        }
    }
}
