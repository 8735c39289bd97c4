using UnityEngine;
using UnityEngine.SceneManagement;

public class Messages : MonoBehaviour
{
	public TextAsset messageFile;
	public Message[] messages;
}
