public partial class EventSubClient
{
}
