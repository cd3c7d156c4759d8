/*
 * Exposes a compiled pixel shader as a WPF ShaderEffect whose Size, Strength, Radius, Offset and
 * Color properties feed shader constant registers 0 to 4 through PixelShaderConstantCallback, with
 * the source image in sampler 0. Any later change to a property, by code, binding or animation,
 * re-uploads its register. The constructor loads the shader from an assembly resource and sends
 * the starting values it lists with UpdateShaderValue.
 */
namespace FenreVo.Shader {
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    
    
    public class InnerShadow : ShaderEffect {
        
        /// <summary>
        /// Size is a plain value and is not tied to layout: it keeps its 700 by 30 default until it
        /// is set, and it reaches the shader as two floats.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(System.Windows.Vector), typeof(InnerShadow), new System.Windows.UIPropertyMetadata(new System.Windows.Vector(700D, 30D), PixelShaderConstantCallback(0)));
        
        /// <summary>
        /// Registered as double, and WPF converts it to a single float when it fills the register;
        /// SetValue must be given a double, so a boxed int or float fails the type check.
        /// </summary>
        public static readonly DependencyProperty StrengthProperty = DependencyProperty.Register("Strength", typeof(double), typeof(InnerShadow), new System.Windows.UIPropertyMetadata(0.25, PixelShaderConstantCallback(1)));
        
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(InnerShadow), new System.Windows.UIPropertyMetadata(15D, PixelShaderConstantCallback(2)));
        
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(InnerShadow), new System.Windows.UIPropertyMetadata(0D, PixelShaderConstantCallback(3)));
        
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(InnerShadow), new System.Windows.UIPropertyMetadata(System.Windows.Media.Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(4)));
        
        /// <summary>
        /// Defaults to the rendered image of the element the effect is applied to.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(InnerShadow), 0);
        
        public System.Windows.Vector Size {
            get {
                return ((System.Windows.Vector)(this.GetValue(SizeProperty)));
            }
            set {
                this.SetValue(SizeProperty, value);
            }
        }
        
        public double Strength {
            get {
                return ((double)(this.GetValue(StrengthProperty)));
            }
            set {
                this.SetValue(StrengthProperty, value);
            }
        }
        
        public double Radius {
            get {
                return ((double)(this.GetValue(RadiusProperty)));
            }
            set {
                this.SetValue(RadiusProperty, value);
            }
        }
        
        public double Offset {
            get {
                return ((double)(this.GetValue(OffsetProperty)));
            }
            set {
                this.SetValue(OffsetProperty, value);
            }
        }
        
        public System.Windows.Media.Color Color {
            get {
                return ((System.Windows.Media.Color)(this.GetValue(ColorProperty)));
            }
            set {
                this.SetValue(ColorProperty, value);
            }
        }
        
        public System.Windows.Media.Brush Input {
            get {
                return ((System.Windows.Media.Brush)(this.GetValue(InputProperty)));
            }
            set {
                this.SetValue(InputProperty, value);
            }
        }
        
        public InnerShadow() {
            PixelShader pixelShader = new PixelShader();
            // The .ps file must be a resource in the assembly this relative pack URI names for the
            // shader to load.
            pixelShader.UriSource = new System.Uri("/OBVIRIO Launcher;component/Shader/Compiled/InnerShadow.ps", UriKind.Relative);
            this.PixelShader = pixelShader;
            // Each call copies one property's current value into its register, since the change
            // callbacks do not run for defaults.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(SizeProperty);
            this.UpdateShaderValue(StrengthProperty);
            this.UpdateShaderValue(RadiusProperty);
            this.UpdateShaderValue(OffsetProperty);
            this.UpdateShaderValue(ColorProperty);
        }
    }
}
