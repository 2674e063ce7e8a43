/*
 * Popup page that keeps the picker's chosen item as text and closes itself once a choice is made.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PhotoPicker : PopupPage
  {
    string _chooseOption;
    public PhotoPicker(ref string chooseOption)
    {
      InitializeComponent();
      chooseOption = _chooseOption;
      pickPhoto.SelectedIndexChanged += pickPhoto_SelectedIndexChanged;
    }

    private void pickPhoto_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Stores the selection's text before closing, so it is kept when the popup goes away.
      _chooseOption = pickPhoto.SelectedItem.ToString();
      OnClose(sender, e);
    }

    private void OnClose(object sender, EventArgs e)
    {
      // Pops the topmost popup with animation; the task is not awaited.
      Rg.Plugins.Popup.Services.PopupNavigation
          .Instance.PopAsync(true);
    }
  }
}
