/*
 * Copies the email and password strings set in the inspector into the two login input fields on
 * Awake.
 */
using TMPro;
using UnityEngine;

public class PopulateLoginForm : MonoBehaviour {

    public TMP_InputField TbEmail, TbPassword;

	public string Email, Password;

    void Awake () {
        TbEmail.text = Email;
        TbPassword.text = Password;
	}
}
