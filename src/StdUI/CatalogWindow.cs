/*
 * Lists catalog entries keyed by a target object, each a CatalogItem with alternating row colours,
 * and controls which entry or sub-entry is open. addLine registers entries, addSubItem hangs
 * children under a registered root, and SelectItem opens the match, closes the rest and remembers
 * the handle for ReSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using devtools;

namespace Aldavo.StdUI
{
	public class CatalogWindow : SubWindow
	{
		Dictionary<object, CatalogItem> m_CatalogItems;
		ArrayList m_Controls;
		object m_LastSelection;


		public CatalogWindow()
		{
			m_CatalogItems = new Dictionary<object, CatalogItem>();
			m_Controls = new ArrayList();
		}

		public void removeAll()
		{
			base.removeAll();
			m_CatalogItems.Clear();
			m_Controls.Clear();
		}



		public override void SkinnifyMe()
		{
			base.SkinnifyMe();

			this.WindowTitle = Singletons.LangObj.GetString( "CatalogsPanel.Button.Download" );
		}


		public CatalogItem addLine( string title, object target )
		{
			CatalogItem item = new CatalogItem( target );

			item.ItemText = title;
				
			item.itemButton.Font =  new System.Drawing.Font("Nokia Sans", 10, System.Drawing.FontStyle.Regular);

			// A duplicate target returns the stored item; the new one, with its title and font, is
			// dropped.
			if ( m_CatalogItems.ContainsKey( target ) == true )
			{
				item = m_CatalogItems[ target ];
			}
			else
			{				
				// Tab order steps by 1000: first entry 1000, second 2000.
				item.TabIndex = (m_CatalogItems.Count+1)*1000;
				m_CatalogItems.Add( target, item );
			
				this.addControl( item );
				m_Controls.Add( item );
			}

			// Uses the count after adding: first entry (count 1) is grey, second white.
			if ( ( m_CatalogItems.Count % 2 ) == 0 )
			{
				item.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			}
			else
			{
				item.BackColor = System.Drawing.Color.FromArgb(235, 235, 235);
			}
				
			return item;
		}

		public void ReSelect()
		{
			SelectItem( m_LastSelection, false );
		}

		public bool SelectItem( object handle, bool allowToggling )
		{			
			bool	retval = false;

			this.SuspendLayout();

			m_LastSelection = handle;

			foreach ( CatalogItem item in m_Controls )
			{
				if ( item.Tag == handle )
				{
					bool selectmode = !item.IsOpen();
					// Without toggling, a match is always opened, never flipped closed.
					if ( allowToggling == false )
					{
						selectmode = true;
					}

					item.SelectItem( selectmode );
					retval = true;
				}
				else
				if ( item.ExistsSubItemWithHandle( handle ) == true )
				{
					item.SelectSubItem( handle, allowToggling );
					retval = true;
				}
				else
				{
					item.closeItem();
				}
			}

			this.ResumeLayout( true );

			return retval;
		}


		public void addSubItem( string title, object root, object underTo, object handle )
		{			
			// An unknown root makes the lookup throw; the exception is only traced.
			try
			{
				m_CatalogItems[ root ].addSubItem( title, underTo, handle );
			}
			catch ( Exception x )
			{
				TRACE.LINE( "exception addsubitem: " + x.ToString() );
			}

		}

	}
}
