/*
 * Fills the side menu with four entries, binds them to the list view and preselects the first,
 * then passes each later selection to the root page as an integer id for navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using SciR.Models;
using SciR.Resources;
using Xamarin.Forms;

namespace SciR.Views
{
	[DesignTimeVisible(true)]
	public partial class MenuPage : ContentPage
	{		
		List<HomeMenuItem> menuItems;
		/// <summary>
		/// Read at each use, so it gives whatever main page the application has when a selection
		/// happens.
		/// </summary>
		MainPage RootPage => Application.Current.MainPage as MainPage;
		public MenuPage()
		{	
			InitializeComponent();
			menuItems = new List<HomeMenuItem>
			{
				new HomeMenuItem {Id = MenuItemType.Login, Title = ScirResources.loginTitle, IconFamily="FAS", Icon="\uf406" }, 
				new HomeMenuItem { Id = MenuItemType.Measure, Title = ScirResources.measureText, IconFamily="FAS", Icon = "\uf04b"},
				new HomeMenuItem { Id = MenuItemType.Historic, Title = ScirResources.databaseMenu, IconFamily="FAS", Icon = "\uf1C0" },
				new HomeMenuItem {Id = MenuItemType.Browse, Title = ScirResources.applicationsMenu, IconFamily="FAS", Icon = "\uf03A" }
			};		
			
			
			ListViewMenu.ItemsSource = menuItems;
		
			
			// Set before the handler is attached, so this first selection does not trigger
			// navigation.
			ListViewMenu.SelectedItem = menuItems[0];			
			ListViewMenu.ItemSelected += async (sender, e) =>
			{				
				// Clearing the selection raises the event with a null item, which is ignored.
				if (e.SelectedItem == null)
					return;

				var id = (int)((HomeMenuItem)e.SelectedItem).Id;
				await RootPage.NavigateFromMenu(id);
			};			
		}	
	}
}
