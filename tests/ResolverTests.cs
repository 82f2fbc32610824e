using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using AssemblyResolution;
using Xunit;

public class ResolverTests
{
    [Fact]
    public void AnotherVersionOfALoadedAssemblyResolvesToIt()
    {
        AssemblyResolver.RegisterResolveHandler();
        // Loaded in the AppDomain but on no disk, so only the resolver can answer for it.
        Assembly loaded = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Loaded, Version=1.0.0.0"), AssemblyBuilderAccess.Run);
        Assert.Equal(loaded.FullName, Assembly.Load("Loaded, Version=2.0.0.0").FullName);
        Assert.Throws<FileNotFoundException>(() => Assembly.Load("NoSuchAssembly"));
    }
}
