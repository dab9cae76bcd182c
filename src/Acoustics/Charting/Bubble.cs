/*
 * Represents one clickable target in an SVG scene. Four element ids, resolved through an
 * ElementRegistry, give a container, a target shape, an indicator and a text caption. The
 * constructor restyles the caption and centres it below the target. CheckHit and the Mark methods
 * record whether a point landed on the target and recolour the target and indicator to match.
 * CreateBubble adds a randomly sized and placed circle near the top of the target to a fixed
 * element of the document.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Drawing;
using App.Controls;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
	internal partial class Bubble
	{
		private const string ContainerId = "bubbles_container";
		
		public string FirstText;
		
		public string SecondText;
		
		public string ThirdText;
		
		public string FourthText;
		
		private bool hit;
		
		private SvgElement container;
		
		private SvgElement target;
		
		private SvgElement indicator;
		
		private Text2 caption;
		
		private EventHandler clickHandler;
		
		public bool IsHit
		{
			get
			{
				return hit;
			}
		}
		
		/// <summary>
		/// The fourth id must name a Text2 element, or the cast throws InvalidCastException. The
		/// caption's transform is cleared and its position is rewritten as plain x and y
		/// attributes.
		/// </summary>
		public Bubble(string firstId, string secondId, string thirdId, string fourthId, ElementRegistry registry, EventHandler onClick = null)
		{
			FirstText = firstId;
			SecondText = secondId;
			ThirdText = thirdId;
			FourthText = fourthId;
			clickHandler = onClick;
			container = registry.GetElement(firstId);
			target = registry.GetElement(secondId);
			indicator = registry.GetElement(thirdId);
			caption = ((Text2)(registry.GetElement(fourthId)));
			caption.SetAttribute(StringTable.GetString172(), Theme.FontFamilyName, false);
			caption.SetAttribute(StringTable.GetString173(), StringTable.GetString183(), false);
			caption.SetAttribute(StringTable.GetString161(), string.Concat(Theme.FontSizeLarge.ToString(), StringTable.GetString214()), false);
			caption.Text = caption.Text.Trim();
			caption.ResetComputedStyles();
			RectangleF targetBounds = target.GetBounds2();
			RectangleF captionBounds = caption.GetBounds2();
			// x centres the caption under the target: for a target at X 100 with width 80 and a
			// caption 40 wide, x = 100 + (80 - 40) / 2 = 120. For y, a target bottom of 200 and a
			// caption height of 12 give 200 + 10 + 12 = 222.
			float x = (targetBounds.X + ((targetBounds.Width - captionBounds.Width) / 2f));
			float y = ((targetBounds.Bottom + 10f) + captionBounds.Height);
			caption.Attributes.Transform = null;
			caption.SetAttribute(StringTable.GetString247(), (x.ToString(CultureInfo.InvariantCulture) ?? StringTable.GetString0()), false);
			caption.SetAttribute(StringTable.GetString304(), (y.ToString(CultureInfo.InvariantCulture) ?? StringTable.GetString0()), false);
		}
		
		/// <summary>
		/// Any point outside the target calls MarkWrong, so a miss after a hit sets IsHit back to
		/// false.
		/// </summary>
		public void CheckHit(float x, float y)
		{
			if (target.HitTest(x, y))
			{
				MarkCorrect();
				return;
			}
			MarkWrong();
		}
		
		public void MarkCorrect()
		{
			hit = true;
			target.SetAttribute(StringTable.GetString117(), StringTable.GetString506(), false);
			indicator.SetAttribute(StringTable.GetString117(), StringTable.GetString507(), true);
		}
		
		public void MarkWrong()
		{
			hit = false;
			target.SetAttribute(StringTable.GetString117(), StringTable.GetString507(), false);
			indicator.SetAttribute(StringTable.GetString117(), StringTable.GetString283(), true);
		}
		
		public SvgElement CreateBubble()
		{
			RectangleF bounds = target.GetBounds2();
			// Next(6, 17) excludes 17, so the radius is between a sixth and a sixteenth of the
			// target width. The centre x lands within two radii of the middle, and the centre y
			// within half a radius of the top edge. For example, width 120 with divisor 10 gives
			// radius 12, x in middle ± 24 and y in top ± 6.
			float radius = (bounds.Width / random.Next(6, 17));
			float centerX = ((bounds.X + (bounds.Width / 2f)) + ((((4f * radius) * ((float)(random.NextDouble())))) - (2f * radius)));
			float centerY = ((bounds.Y + (radius * ((float)(random.NextDouble())))) - (radius / 2f));
			string markup = string.Format(StringTable.GetString508(), centerX, centerY, radius, StringTable.GetString506());
			// The circle is added under the document element with a fixed id, not under container
			// itself.
			return container.Document.GetElement(StringTable.GetString509()).AddChildFromXml(markup, -1);
		}
		
		public void RaiseClick()
		{
			if (clickHandler == null)
			{
				return;
			}
			clickHandler.Invoke(this, null);
		}

		private static Random random = new Random();
	}
}
