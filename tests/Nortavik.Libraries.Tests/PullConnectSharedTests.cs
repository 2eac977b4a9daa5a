using Nortavik.PullConnect.Shared;
using Nortavik.PullConnect.Shared.Bag;
using Nortavik.PullConnect.Shared.JalvaVan;
using Nortavik.PullConnect.Shared.Sam;

namespace Nortavik.Libraries.Tests;

public class PullConnectSharedTests
{
	[Fact]
	public void L5_BlobPathsContainersAndTags()
	{
		Assert.Equal("energienta8800/batch-b1/eenheden/.columns.bin.br", JalvaVanBlobPathFactory.GetColumnsPath("b1", "eenheden", ".bin.br"));
		// The sub-record-set index is padded to six digits: 12 becomes "000012".
		Assert.Equal("energienta8800/batch-b1/eenheden/sub-recordset-000012.bin.br", JalvaVanBlobPathFactory.GetSubRecordSetPath("b1", "eenheden", 12, ".bin.br"));
		Assert.Equal("energienta8800/batch-b1/eenheden/.upload-statistics.json", JalvaVanBlobPathFactory.GetBatchStatisticPath("b1", "eenheden"));
		// Part numbers are padded the same way: 3 becomes "part_000003".
		Assert.Equal("sam/batch-b1/property-info/part_000003.json", SamBlobPathFactory.PropertyInfo.GetPath("b1", 3));
		Assert.Equal("sam/batch-b1/api-response/message-bundle-export.json", SamBlobPathFactory.Api.GetMessageBundleExportPath("b1"));
		Assert.Equal("bag/batch-b1/_upload-state.json", BagBlobPathFactory.GetUploadStatePath("b1"));
		// Customer containers are the customer name prefixed with "customer-".
		Assert.Equal("customer-acme", BlobContainerNameConverter.FormatContainerName("acme"));
		Assert.True(PullConnectBlobTags.TryCreate(BlobTimeToLive.OneTimeUse, out var tag));
		Assert.Equal(new KeyValuePair<string, string>("TimeToLive", "OneTimeUse"), tag);
	}

	[Fact]
	public void SamBlobNamesLoseSlashesAndTrailingDots()
	{
		// "a/b\c.." becomes "a_b_c_": both slashes turn into "_", and the trailing dots are not
		// kept as dots.
		Assert.Equal("sam/batch-b1/api-response-extracted/complexes/a_b_c_.json", SamBlobPathFactory.ApiExtracted.GetComplexPath("b1", "a/b\\c.."));
		// A dot inside the name stays.
		Assert.Equal("sam/batch-b1/api-response-extracted/complexes/a.b.json", SamBlobPathFactory.ApiExtracted.GetComplexPath("b1", "a.b"));
	}

	[Fact]
	public void ContainerNamesAreReadFromUrisAndNames()
	{
		// A name of only whitespace throws.
		Assert.Throws<ArgumentException>(() => BlobContainerNameConverter.FormatContainerName(" "));
		// The customer is read from the container segment after the account name, and keeps its
		// own hyphen: "acme-1".
		Assert.True(BlobContainerNameConverter.TryGetCustomer(new Uri("http://127.0.0.1:10000/devstoreaccount1/customer-acme-1/energienta8800/x.json"), out var fromUri));
		Assert.Equal("acme-1", fromUri);
		Assert.True(BlobContainerNameConverter.TryGetCustomer("customer-acme", out var fromName));
		Assert.Equal("acme", fromName);
		// A container without the customer prefix gives false and a null customer.
		Assert.False(BlobContainerNameConverter.TryGetCustomer("deployments-pullconnect", out var none));
		Assert.Null(none);
		Assert.False(BlobContainerNameConverter.TryGetCustomer((Uri)null, out _));
	}

	[Fact]
	public void TimeToLiveNoneGivesNoTag()
	{
		// None means no tag at all, and the out pair stays default.
		Assert.False(PullConnectBlobTags.TryCreate(BlobTimeToLive.None, out var tag));
		Assert.Equal(default, tag);
	}
}
