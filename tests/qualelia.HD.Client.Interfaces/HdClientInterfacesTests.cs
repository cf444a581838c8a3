using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using Xunit;

namespace qualelia.Tests.HdClientInterfaces
{
    public class HdClientInterfacesTests
    {
        [Fact]
        public void HelpersClassifyConvertCopyAndSerialize()
        {
            Assert.True(HdChannelTypeEnum.IsTime(HdChannelType.TimeCamera));
            Assert.False(HdChannelTypeEnum.IsTime(HdChannelType.LengthAnalog));
            Assert.True(HdChannelTypeEnum.IsLength(HdChannelType.LengthVector));
            Assert.True(HdChannelTypeEnum.IsDigital(HdChannelType.LengthDigital));

            Assert.Equal(new[] { HdStoreType.Time, HdStoreType.Event }, (HdTreeTypeFilter.Diagnostic | HdTreeTypeFilter.Event).ToStoreTypeList());
            Assert.Equal(4, HdTreeTypeFilter.AllNonDiagnostic.ToStoreTypeList().Length);

            var range = new ProductRangeInfo { Start = 100, StartRel = 10, Span = 5 };
            Assert.Equal(105, range.Stop);
            Assert.Equal(15, range.StopRel);

            var login = new HdUserLoginInfo { UserName = "op", Password = "pw" };
            var copy = new HdUserLoginInfo(login);
            Assert.Equal("op", copy.UserName);
            Assert.Equal("pw", copy.Password);

            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, new OperationOrderException(3, "Write"));
            ms.Position = 0;
            var e = (OperationOrderException)new BinaryFormatter().Deserialize(ms);
            Assert.Equal("Operation order is incorrect (state='3' operation='Write')", e.Message);
        }
    }
}
