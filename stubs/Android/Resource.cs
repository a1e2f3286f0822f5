// Stand-in for Android.Resource: the class that `using static Android.Resource;` names in src/Helper/SettingsPage.xaml.cs and src/Views/SynchronizationPage.6.xaml.cs, neither of which uses a member of it.
namespace Android
{
    public static class Resource
    {
    }
}
