using System.Runtime.InteropServices;
using Xunit;

namespace KFdParamBD.Tests
{
    public class KFdParamTests
    {
        [Fact]
        public void CallBeforeSetAppserverIsComException()
        {
            Assert.Throws<COMException>(() => new KFdParam().BuscarFechaServidor());
        }
    }
}
