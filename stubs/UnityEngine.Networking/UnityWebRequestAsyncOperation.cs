// Stand-in for UnityEngine.Networking's UnityWebRequestAsyncOperation: what SendWebRequest returns, to wait on.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        internal override void Tick()
        {
            request.Fail();
            Complete();
        }
    }
}
