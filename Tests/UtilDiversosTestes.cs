using SolreVo;
using Xunit;

namespace Back.Tests
{
    public class UtilDiversosTestes
    {
        [Fact]
        public void DecryptOne_devolve_a_senha_de_CryptOne_e_vazio_fica_vazio()
        {
            string cifrada = UtilDiversos.CryptOne("s3nh@ do gerente");
            Assert.NotEqual("s3nh@ do gerente", cifrada);
            Assert.Equal("s3nh@ do gerente", UtilDiversos.DecryptOne(cifrada));
            Assert.Equal("", UtilDiversos.CryptOne(""));
            Assert.Equal("", UtilDiversos.DecryptOne(""));
        }
    }
}
