/*
 * Draws a row of vertical bars rising from the bottom of a SkiaSharp canvas, each bar a random
 * height, and redraws them every 200 ms while the animation runs. PlayAnimation loops, filling
 * _barHeights on a thread-pool task and then posting a repaint to the main thread. OnPaintSurface
 * reads the same array to draw the bars. StopAnimation clears the flag, zeroes the heights and
 * repaints. It also runs when the binding context or the parent becomes null.
 */
using System;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Common.Models.Views;

public class SoundWaveView : SKCanvasView
{
	private const int AnimationDuration = 200;

	private bool _isAnimating;

	private readonly float[] _barHeights;

	private float _barWidth;

	private readonly SKColor _color;

	private const float BarSpacing = 2f;

	private readonly Random _rand = new Random();

	public SoundWaveView(Size size, SKColor color)
	{
		// Makes about one bar per 3 units of width, with at least 3 bars; a width of 90 gives 30
		// bars and a width of 6 gives 3.
		int num = Math.Max(3, (int)(size.Width / 3.0));
		_barWidth = (float)(size.Width / (double)num);
		_barHeights = new float[num];
		_color = color;
		base.HeightRequest = size.Height;
		base.WidthRequest = size.Width;
	}

	public async Task PlayAnimation()
	{
		// A second call while the loop is running returns at once, so only one loop ever fills the
		// array.
		if (!_isAnimating)
		{
			_isAnimating = true;
			while (_isAnimating)
			{
				await Task.Run(delegate
				{
					for (int i = 0; i < _barHeights.Length; i++)
					{
						// Each height is a fraction of the canvas height from 0.00 to 0.99, in
						// steps of 0.01.
						_barHeights[i] = (float)_rand.Next(0, 100) / 100f;
					}
					// The fill runs on a pool thread, so the repaint is posted to the main thread.
					Device.BeginInvokeOnMainThread(InvalidateSurface);
				});
				// The flag is checked only after this pause, so a stop is seen at the next check
				// of the loop.
				await Task.Delay(200);
			}
		}
	}

	public void StopAnimation()
	{
		_isAnimating = false;
		// With every height at zero, the final paint draws bars with no height.
		Array.Clear(_barHeights, 0, _barHeights.Length);
		InvalidateSurface();
	}

	protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		base.OnPaintSurface(e);
		SKCanvas canvas = e.Surface.Canvas;
		canvas.Clear(SKColors.Transparent);
		using SKPaint sKPaint = new SKPaint();
		sKPaint.Color = _color;
		sKPaint.IsAntialias = true;
		float width = e.Info.Width;
		float height = e.Info.Height;
		// Bar width is worked out again in surface pixels, leaving a 2-pixel gap between bars; 100
		// px and 30 bars give (100 - 58) / 30 ≈ 1.4 px.
		_barWidth = (width - 2f * (float)(_barHeights.Length - 1)) / (float)_barHeights.Length;
		for (int i = 0; i < _barHeights.Length; i++)
		{
			float num = _barHeights[i] * height;
			float num2 = (float)i * (_barWidth + 2f);
			// Each bar's top is set so that the bar stands on the bottom edge.
			float y = height - num;
			canvas.DrawRect(num2, y, _barWidth, num, sKPaint);
		}
	}

	protected override void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();
		if (base.BindingContext == null)
		{
			StopAnimation();
		}
	}

	protected override void OnParentSet()
	{
		base.OnParentSet();
		if (base.Parent == null)
		{
			StopAnimation();
		}
	}
}
