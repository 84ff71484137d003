/*
 * Runs the settings dialog. It shows the user ID, copies the sound and push flags into toggle
 * buttons 1 and 2, and sends every other button tag to its action. Cancel and Close go to the
 * delegate. Toggles write back to PlayerInfo, and link tags open pages or other dialogs.
 * Hikitsugi_Exec runs the data-transfer flow as a coroutine: two confirmations, a save and
 * serialization of game state, a server request for a transfer code, and a dialog that shows the
 * code.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using obvitro.consts;

using LitJson;

public class DialogConfig : Dialog
{
	public UILabel userIdLabel = null;

	public static string eTAG = "DialogConfig";
	
	public static DialogConfig Create( Transform parent, onDialogButtonDidPush del )
	{
		DialogConfig res = ResourceManager.PrefabLoadAndInstantiate< DialogConfig >( "Common/DialogConfig" );
		res.AttachParent( parent );
		res.gameObject.SetActive( false );
		res.Init( del );
		
		return res;
	}

	public void Init( onDialogButtonDidPush p_Del )
	{
		del = p_Del;

		userIdLabel.text = PlayerInfo.instance.userID.ToString();

		// Buttons 1 and 2 are read again as the sound and push toggles in onButtonDidPush, so the
		// prefab's button order must match.
		UIToggleButton utb = (UIToggleButton)buttons[1];
		utb.toggleValue = ( PlayerInfo.instance.sound )? ( 1 ):( 0 );
		((UIToggleButton)buttons[2]).toggleValue = ( PlayerInfo.instance.push )? ( 1 ):( 0 );
	}

	void OnDestroy()
	{
		
	}
	
	public override void onButtonDidPush()
	{
		if( m_bInputDisable )
		{
			return;
		}
		
		// When the pushed button carries no data, the tag falls back to eYes.
		string btag = eYes;
		GeneralData data = currentButtonDataGet();
		if( data != null )
		{
			btag = data.stringValue;
		}
		
		// onButtonWillPush can veto the push, and then nothing happens.
		if( onButtonWillPush( btag ) == false)
		{
			return;
		}

		// Only Cancel and Close reach the delegate. Every other tag is handled here, and the
		// dialog stays open.
		if( btag == eCancel || btag == eClose )
		{
			if( m_Del != null )
			{
				m_Del( this, btag );
			}
		}
		else
		{
			TADebug.Log ( eTAG, btag );
			switch( btag )
			{
			case "sound":
				UIToggleButton tb_sound = (UIToggleButton)buttons[1];
				// A toggle value of 1 means on, and any other value means off.
				PlayerInfo.instance.sound = (( tb_sound.toggleValue == 1 )? ( true ):( false ));
				// BGM and sound-effect volumes are both set to full or mute together.
				SoundManager.instance.BgmVolumeSet( ( PlayerInfo.instance.sound )? ( 1 ):( 0 ) );
				SoundManager.instance.SeVolumeSet( ( PlayerInfo.instance.sound )? ( 1 ):( 0 ) );
				break;
			case "push":
				UIToggleButton tb_push = (UIToggleButton)buttons[2];
				PlayerInfo.instance.push = (( tb_push.toggleValue == 1 )? ( true ):( false ));
				break;
			case "news":
				HotdogUtils.instance.News( true,(stat) =>{} );
				break;
			case "kiyaku":
				GameUtils.OpenURL( def.c_KiyakuURL,
				                   true, false, ()=>{} );
                break;
			case "help":
				GameUtils.OpenURL( def.c_HelpURL,
				                   true, false, ()=>{} );
				break;
			case "support":
				HotdogUtils.instance.UserSupportOpen( ()=>{} );
				break;
			case "hikitsugi":
				StartCoroutine( Hikitsugi_Exec() );
				break;
			case "payed":
				DialogDiaConfirm ddc= DialogDiaConfirm.Create( null,(Dialog dialog, string btag_) =>{
					dialog.Close ();
				});
				ddc.Open ();
				break;
			}

		}
	}

	IEnumerator Hikitsugi_Exec()
	{
		// bWait is shared with the close callbacks. Each wait loop yields one frame at a time
		// until a callback clears it.
		bool bWait = true;
		// The first confirmation moves on to the second whichever button closed it.
		Dialog dialog = DialogHelper.CreateCustom( "menu/DialogTransferConfirm", null,
		                                           (d, btag)=>{
			d.Close( true, ( _dialog )=>{ bWait = false; } );
		} );
		dialog.Open();
		while(bWait){ yield return 0; }

		bool bExec = false;
		bWait = true;
		dialog = DialogHelper.CreateCustom( "menu/DialogTransferConfirm2", null,
		                                           (d, btag)=>{
			// Only eYes sets bExec. Any other button ends the flow after this dialog.
			d.Close( true, ( _dialog )=>{ if( btag == eYes ){ bExec = true; } bWait = false; } );
		} );
		dialog.Open();
		while(bWait){ yield return 0; }

		if( bExec == true )
		{
			//引き継ぎ処理
			bWait = true;
			string strTransCode = null;
			// Player and game info are both saved, then the game state is serialized and sent as
			// the export payload.
			PlayerInfo.Save( true );
			GameInfo.Save(true);
			string strExportData = GameInfo.instance.Serialize();

			TANetworkManager.instance.Get(
				TANetworkManager.instance.user_transferout( strExportData ),
				(obvitro.network.Results results)=>{
					// Only a 200 response yields a transfer code. Any other result leaves
					// strTransCode null, which skips the completion dialog, but bWait is cleared
					// either way.
					if( results.resCode == 200 )
					{
						ResultUserTransferOut rUTO = results.Get<ResultUserTransferOut>();
						strTransCode = rUTO.transfer_code;
						TADebug.Log( eTAG, "transferCode received" );
					}
					bWait = false;
				}, false );
			while(bWait){ yield return 0; }

			if( strTransCode != null )
			{
				bWait = true;
				dialog = DialogHelper.CreateCustom( "menu/DialogTransferComplete", null,
				                                    (d, btag)=>{
					d.Close( true, ( _dialog )=>{ } );
				} );
				// The received transfer code is shown as the dialog's message.
				dialog.MessageSet( strTransCode );
				dialog.Open();
				while(bWait){ yield return 0; }
			}
		}
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// The coroutine yields each frame until the dialog has been opened.
		while( m_bOpened == false )
		{
			yield return 0;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
