using System.Linq;
using Xunit;

namespace UCPROG1Tests
{
	public class DtmTests
	{
		[Fact]
		public void InformationListsTheDeviceTypeWithItsIcon()
		{
			using (DtmFixture f = new DtmFixture(""))
			{
				var type = DtmFixture.Xml(f.Dtm.GetInformation()).Descendants("DeviceType").Single();
				Assert.Equal("UC-PROG1-USB", (string)type.Attribute("name"));
				Assert.Equal(f.Dtm.DtmDataPath + @"\UCPROG1.ICO", (string)type.Attribute("icon"));
			}
		}
	}
}
