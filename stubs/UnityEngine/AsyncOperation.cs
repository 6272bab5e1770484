// Stand-in for the Unity engine's AsyncOperation: here every operation is already finished.
namespace UnityEngine {

	public class AsyncOperation : YieldInstruction {
	}
}
